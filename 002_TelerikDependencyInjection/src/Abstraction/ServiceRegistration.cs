/*
 * Defines a base for a container entry tied to a service type, with an optional name and a default
 * flag. Subclasses supply GetInstance to produce the object for a given container. Name and
 * default are kept apart: any rename clears IsDefault, and IsDefault cannot be switched on while a
 * non-blank name is set. Renames raise NameChanging before the stored value changes and
 * NameChanged after.
 */
using System;

namespace Telerik.DependencyInjection.Abstraction
{
    using System.Diagnostics;
    using Telerik.DependencyInjection.Extension;

    public abstract class ServiceRegistration : Disposable
    {
        private string name;
        private bool isDefault;

        [DebuggerStepThrough]
        protected ServiceRegistration(Type serviceType)
        {
            Invariant.IsNotNull(serviceType, "serviceType");
            this.ServiceType = serviceType;
        }

        public event EventHandler NameChanging;

        public event EventHandler NameChanged;

        public Type ServiceType 
        { 
            get; 
            private set; 
        }

        public bool IsDefault
        {
            [DebuggerStepThrough]
            get { return this.isDefault; }
            [DebuggerStepThrough]
            set
            {
                if (this.isDefault == value)
                {
                    return;
                }

                // Turning the flag off is always allowed; only turning it on is blocked while a
                // name is present.
                if (!string.IsNullOrEmpty(this.Name) && value)
                {
                    throw new ArgumentException(Messages.CannotSetIsDefaultWhenNameIsNotBlank);
                }

                this.isDefault = value;
            }
        }

        public string Name
        {
            [DebuggerStepThrough]
            get { return this.name; }
            [DebuggerStepThrough]
            set
            {
                // Null becomes empty and surrounding whitespace is trimmed, so "  api " is stored
                // as "api".
                var newName = (value ?? string.Empty).Trim();
                if (this.name.IsCaseSensitiveEqual(newName))
                {
                    return;
                }

                // NameChanging handlers still see the old name here.
                this.OnNameChanging();

                this.name = newName;
                // Any rename, even to an empty name, clears the default flag.
                this.isDefault = false;

                this.OnNameChanged();
            }
        }

        [DebuggerStepThrough]
        protected virtual void OnNameChanging()
        {
            this.NameChanging.Raise(this, EventArgs.Empty);
        }

        [DebuggerStepThrough]
        protected virtual void OnNameChanged()
        {
            this.NameChanged.Raise(this, EventArgs.Empty);
        }

        public abstract object GetInstance(IContainer container);
    }
}
