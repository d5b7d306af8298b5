/*
 * Provides one read-only, application-scoped web-service URL setting for the relay server through
 * a single shared settings instance, falling back to a built-in default when configuration
 * supplies no value.
 */
using System.Collections.Concurrent;

using EvbeDex.Common;

using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.Spam;

using EvbeDex.ZallaLio.MailStore;
using global::ZallaLio.Config;
using global::ZallaLio.Config.Spam;
using System.Diagnostics;
using EvbeDex.Events;

using global::System.Runtime.CompilerServices;
#pragma warning disable 1591

namespace EvbeDex.ZallaLio.RelayServer
{
    namespace Properties
    {
        
        
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0" +
            ".0")]
        internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
        {
            
            /// <summary>
            /// Created once per process and wrapped by Synchronized so that concurrent reads from
            /// several threads go through one thread-safe instance.
            /// </summary>
            private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
            
            public static Settings Default
            {
                get
                {
                    return defaultInstance;
                }
            }
            
            /// <summary>
            /// Application-scoped settings have no setter here, so the URL can only be changed in
            /// configuration, not at runtime.
            /// </summary>
            [global::System.Configuration.ApplicationScopedSettingAttribute()]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
            [global::System.Configuration.DefaultSettingValueAttribute("http://mail.example/services/svcServerAdmin.asmx")]
            public string RelayServer_ZallaLioServerSvc_svcServerAdmin
            {
                get
                {
                    // The indexer key must match the property name exactly, or the lookup fails
                    // instead of returning the configured URL.
                    return ((string)(this["RelayServer_ZallaLioServerSvc_svcServerAdmin"]));
                }
            }
        }
    }
}
