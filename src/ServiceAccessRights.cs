/*
 * Per-service access flags; AllAccess 983551 is StandardRightsRequired 983040 plus bits 1 through
 * 256, which sum to 511, and Delete 65536 already falls inside 983040.
 */
using System;

[Flags]
public enum ServiceAccessRights
{
    QueryConfig = 1,
    ChangeConfig = 2,
    QueryStatus = 4,
    EnumerateDependants = 8,
    Start = 16,
    Stop = 32,
    PauseContinue = 64,
    Interrogate = 128,
    UserDefinedControl = 256,
    Delete = 65536,
    StandardRightsRequired = 983040,
    AllAccess = 983551,
}
