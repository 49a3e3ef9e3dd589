/*
 * Service control manager access flags; AllAccess 983103 equals StandardRightsRequired 983040 plus
 * the six low bits, 1 through 32, which sum to 63.
 */
using System;

[Flags]
public enum ScmAccessRights
{
    Connect = 1,
    CreateService = 2,
    EnumerateService = 4,
    Lock = 8,
    QueryLockStatus = 16,
    ModifyBootConfig = 32,
    StandardRightsRequired = 983040,
    AllAccess = 983103,
}
