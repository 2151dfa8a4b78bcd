/*
 * Wraps Guid.NewGuid: each call gives a new random Guid.
 */
using System;

namespace com.Drareno.Utility
{
    public static class GUIDEx
    {
        public static Guid Get()
        {
            return Guid.NewGuid();
        }
    }
}
