/*
 * Wraps a ContainerSetting for fluent configuration; DefaultScope writes into it, and the implicit
 * conversion returns that same wrapped instance, so later builder calls still change it.
 */
using System;
using Telerik.DependencyInjection.Abstraction;
using Telerik.DependencyInjection.Infrastructure;

namespace Telerik.DependencyInjection.Syntax
{
    public class ContainerSettingBuilder : IFluentSyntax
    {
        public ContainerSettingBuilder(ContainerSetting setting)
        {
            Invariant.IsNotNull(setting, "setting");

            Setting = setting;
        }

        protected ContainerSetting Setting { get; private set; }

        public static implicit operator ContainerSetting(ContainerSettingBuilder builder)
        {
            // Converting a null builder fails this check instead of returning a null setting.
            Invariant.IsNotNull(builder, "builder");

            return builder.ToSetting();
        }

        public virtual ContainerSettingBuilder DefaultScope<TScope>() where TScope: IScope, new()
        {
            // Goes through the ScopeType setter, so the type is checked by IsNotInvalidScope.
            Setting.ScopeType = typeof (TScope);

            return this;
        }

        internal ContainerSetting ToSetting()
        {
            return Setting;
        }

        /// <summary>
        /// Explicit IFluentSyntax implementation forwarding to object.GetType.
        /// </summary>
        Type IFluentSyntax.GetType()
        {
            return GetType();
        }
    }
}
