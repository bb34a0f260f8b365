/*
 * Lazily decides, once unless overridden or reset, whether reflection on non-public members is
 * permitted, by asking SecurityManager for the RestrictedMemberAccess reflection permission.
 */
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;

namespace Telerik.DependencyInjection.Infrastructure
{
    internal static class ReflectionPermissionChecker
    {
        private static readonly object syncLock = new object();

        private static bool? restrictedMemberAccessAllowed;
        
        public static bool CanAccessRestrictedMember
        {
            [DebuggerStepThrough]
            get
            {
                // NOTE: Double-checked locking.

                if (restrictedMemberAccessAllowed == null)
                {
                    lock (syncLock)
                    {
                        if (restrictedMemberAccessAllowed == null)
                        {
                            restrictedMemberAccessAllowed = SecurityManager.IsGranted(new ReflectionPermission(ReflectionPermissionFlag.RestrictedMemberAccess));
                        }
                    }
                }

                // The fallback to false covers a Reset on another thread between the check above
                // and this read.
                return restrictedMemberAccessAllowed ?? false;
            }
            [DebuggerStepThrough]
            set
            {
                lock (syncLock)
                {
                    restrictedMemberAccessAllowed = value;
                }
            }
        }

        /// <summary>
        /// Clears the stored answer so the next get asks SecurityManager again. Values that callers
        /// have already read are unaffected.
        /// </summary>
        public static void Reset()
        {
            lock (syncLock)
            {
                restrictedMemberAccessAllowed = null;
            }
        }
    }
}
