/*
 * Stand-in for Windows' kernel32, built as libkernel32.so beside ValteVel.exe: only
 * WritePrivateProfileStringW, which Services.POS writes euronet.ini with. It sets key=value under
 * [section] in the ini file, replacing the key where it stands and creating the file when absent;
 * a NULL value removes the key. The strings arrive as UTF-16; a '\' in the path is taken as '/'.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *utf8(const uint16_t *text)
{
    size_t n = 0;
    while (text[n])
        n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = c;
        } else if (c < 0x800) {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return out;
}

static char *read_file(const char *path)
{
    FILE *file = fopen(path, "rb");
    if (file == NULL)
        return calloc(1, 1);
    fseek(file, 0, SEEK_END);
    long length = ftell(file);
    rewind(file);
    char *text = malloc(length + 1);
    text[fread(text, 1, length, file)] = 0;
    fclose(file);
    return text;
}

static void append_entry(char *out, const char *key, const char *value)
{
    if (value != NULL)
        sprintf(out + strlen(out), "%s=%s\n", key, value);
}

long WritePrivateProfileStringW(const uint16_t *section16, const uint16_t *key16, const uint16_t *value16, const uint16_t *path16)
{
    if (section16 == NULL || key16 == NULL)
        return 0;
    char *section = utf8(section16), *key = utf8(key16), *value = value16 ? utf8(value16) : NULL, *path = utf8(path16);
    for (char *p = path; *p; p++)
        if (*p == '\\')
            *p = '/';
    char *text = read_file(path);
    char *out = malloc(strlen(text) + strlen(section) + strlen(key) + (value ? strlen(value) : 0) + 8);
    size_t section_length = strlen(section), key_length = strlen(key);
    int in_section = 0, done = 0;
    out[0] = 0;
    for (char *line = text; *line;) {
        size_t length = strcspn(line, "\n");
        if (line[0] == '[') {
            if (in_section && !done) {
                append_entry(out, key, value);
                done = 1;
            }
            in_section = strncasecmp(line + 1, section, section_length) == 0 && line[section_length + 1] == ']';
        } else if (in_section && !done && strncasecmp(line, key, key_length) == 0 && line[key_length] == '=') {
            append_entry(out, key, value);
            done = 1;
            line += length + (line[length] == '\n');
            continue;
        }
        strncat(out, line, length);
        strcat(out, "\n");
        line += length + (line[length] == '\n');
    }
    if (!done && !in_section)
        sprintf(out + strlen(out), "[%s]\n", section);
    if (!done)
        append_entry(out, key, value);
    FILE *file = fopen(path, "wb");
    if (file != NULL) {
        fputs(out, file);
        fclose(file);
    }
    free(section), free(key), free(value), free(path), free(text), free(out);
    return file != NULL;
}
