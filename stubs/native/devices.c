/*
 * Stand-in for the vendor device drivers that ValteVel loads: XSignB.dll (S1call), S1Cardlink.dll
 * (DoTransaction), S1Epay.dll (DoEpayTransaction), XPOS.dll (DoPOSTransaction) and
 * S1OposConnector.dll (S1OposCall), and Cardlink.dll and SerialInterface.dll, which it only checks
 * for. It drives no device: each call answers with a JSON text made from what it was given. A
 * terminal or OPOS call given no input fails and answers nothing, as there is nothing to do.
 * Built once and put beside ValteVel.exe under each of those names.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DOCUMENT_MARK "#@$1#"

/* Appends text to a JSON string body, escaped. */
static void append_escaped(char *out, const char *text)
{
    char *p = out + strlen(out);
    for (; *text; text++) {
        unsigned char c = (unsigned char)*text;
        if (c == '"' || c == '\\')
            p += sprintf(p, "\\%c", c);
        else if (c < 0x20)
            p += sprintf(p, "\\u%04x", c);
        else
            *p++ = c;
    }
    *p = 0;
}

/* The length of the file whose path follows the last DOCUMENT_MARK, or -1. */
static long document_length(const char *input)
{
    const char *path = NULL, *found = input;
    while ((found = strstr(found, DOCUMENT_MARK)) != NULL)
        path = found += strlen(DOCUMENT_MARK);
    if (path == NULL)
        return -1;
    char *unix_path = strdup(path);
    for (char *p = unix_path; *p; p++)
        if (*p == '\\')
            *p = '/';
    FILE *file = fopen(unix_path, "rb");
    free(unix_path);
    if (file == NULL)
        return -1;
    fseek(file, 0, SEEK_END);
    long length = ftell(file);
    fclose(file);
    return length;
}

/* A malloc'd answer; cmd < 0 leaves the command out. */
static char *answer(int cmd, const char *input)
{
    char *out = malloc(strlen(input) * 6 + 128);
    long length = cmd == 2 ? document_length(input) : 0;
    strcpy(out, length < 0 ? "{\"success\":false" : "{\"success\":true");
    if (cmd >= 0)
        sprintf(out + strlen(out), ",\"cmd\":%d", cmd);
    strcat(out, ",\"input\":\"");
    append_escaped(out, input);
    strcat(out, "\"");
    if (cmd == 2 && length >= 0)
        sprintf(out + strlen(out), ",\"document\":%ld", length);
    else if (cmd == 2)
        strcat(out, ",\"error\":\"document not found\"");
    strcat(out, "}");
    return out;
}

/* Hands back a malloc'd answer; given no input, fails and answers nothing. */
static int to_result(int cmd, const char *input, char **result)
{
    *result = *input == 0 ? NULL : answer(cmd, input);
    return *result != NULL;
}

static int to_buffer(char *text, int size, char *buffer)
{
    snprintf(buffer, size, "%s", text);
    free(text);
    return 1;
}

int S1call(int cmd, const char *input, int size, char *buffer)
{
    return to_buffer(answer(cmd, input), size, buffer);
}

int DoPOSTransaction(const char *input, int size, char *buffer)
{
    if (*input == 0)
        return 0;
    return to_buffer(answer(-1, input), size, buffer);
}

int DoTransaction(int cmd, const char *input, char **result)
{
    return to_result(cmd, input, result);
}

int DoEpayTransaction(int cmd, const char *input, char **result)
{
    return to_result(cmd, input, result);
}

int S1OposCall(int cmd, const char *input, char **result)
{
    return to_result(cmd, input, result);
}
