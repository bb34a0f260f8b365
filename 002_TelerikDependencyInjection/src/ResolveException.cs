/*
 * Signals that a service type, optionally with a name, could not be resolved. It keeps that type
 * and name for callers and builds its message from format templates. Both values survive
 * serialization: GetObjectData writes them and the protected constructor reads them back under the
 * same keys.
 */
namespace Telerik.DependencyInjection {
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using Telerik.DependencyInjection.Extension;

    [Serializable]
    public class ResolveException : Exception {
        /// <summary>
        /// These general-purpose constructors are hidden from editors and leave ServiceType and
        /// Name null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResolveException() : base() { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResolveException(string message) : base(message) { }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ResolveException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// serviceType must not be null, because its FullName is read to build the message.
        /// </summary>
        public ResolveException(Type serviceType, string name, Exception innerException) : this(Messages.UnableToResolveNamedType.FormatWith(serviceType.FullName, name), innerException) {
            ServiceType = serviceType;
            Name = name;
        }

        public ResolveException(Type serviceType, Exception innerException) : this(Messages.UnableToResolveType.FormatWith(serviceType.FullName), innerException) {
            ServiceType = serviceType;
        }

        public ResolveException(Type serviceType, string name) : this(serviceType, name, null) {
            ServiceType = serviceType;
            Name = name;
        }

        /// <summary>
        /// The cast picks the (Type, Exception) overload, since a bare null would also fit the
        /// (Type, string) one.
        /// </summary>
        public ResolveException(Type serviceType) : this(serviceType, (Exception)null) { }

        protected ResolveException(SerializationInfo info, StreamingContext context) : base(info, context) {
            Invariant.IsNotNull(info, "info");

            ServiceType = (Type)info.GetValue("serviceType", typeof(Type));
            Name = info.GetString("serviceName");
        }

        public Type ServiceType { get; private set; }

        public string Name { get; private set; }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            Invariant.IsNotNull(info, "info");

            base.GetObjectData(info, context);

            // These keys must match those read in the deserializing constructor.
            info.AddValue("serviceType", ServiceType, typeof(Type));
            info.AddValue("serviceName", Name);
        }
    }
}
