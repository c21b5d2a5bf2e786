/*
 * Collects a template's output. TemplateBase holds a StringBuilder made on first use, Write
 * appends to it, and subclasses read it through GenerationEnvironment, while ToStringHelper turns
 * values into culture-independent text. The classes after it add no members; each gives one
 * template its own base type.
 */
using System;
using System.Globalization;
using System.Text;

namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Base of the build-time text templates (Android resources and manifest parts): the
    /// template's TransformText writes its text here.
    /// </summary>
    public class TemplateBase
    {
        private StringBuilder generationEnvironment;

        protected StringBuilder GenerationEnvironment
        {
            // Created on first access, so a template that never writes still gets an empty builder
            // rather than null.
            get { return this.generationEnvironment ?? (this.generationEnvironment = new StringBuilder()); }
        }

        public void Write(string textToAppend)
        {
            this.GenerationEnvironment.Append(textToAppend);
        }

        public ToStringInstanceHelper ToStringHelper { get; } = new ToStringInstanceHelper();

        public class ToStringInstanceHelper
        {
            /// <summary>
            /// The value as text in the invariant culture; "" for null.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null) return "";
                var formattable = objectToConvert as IFormattable;
                // A null format asks for the type's default format. With the invariant culture,
                // 1.5 becomes "1.5" even where the device writes "1,5". Other objects use their
                // own ToString.
                return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : objectToConvert.ToString();
            }
        }
    }

    /// <summary>
    /// Each instance of these has its own builder, since the field is per object.
    /// </summary>
    public class IDPFacebookBase : TemplateBase { }
    public class IDPGoogleBase : TemplateBase { }
    public class IDPGoogleGamesBase : TemplateBase { }
    public class IDPKakaoBase : TemplateBase { }
    public class IDPNaverBase : TemplateBase { }
    public class IDPReachKakaoBase : TemplateBase { }
    public class ManifestFacebookBase : TemplateBase { }
    public class ManifestForKakaoBase : TemplateBase { }
    public class ManifestForKakao2Base : TemplateBase { }
    public class ManifestGoogleBase : TemplateBase { }
    public class ManifestGoogleGamesBase : TemplateBase { }
    public class ManifestKakaoBase : TemplateBase { }
    public class ManifestKakao2Base : TemplateBase { }
    public class ManifestNaverBase : TemplateBase { }
    public class ManifestPushBase : TemplateBase { }
    public class ManifestReachKakaoBase : TemplateBase { }
    public class PermissionsBase : TemplateBase { }
    public class ValrinorConfigurationAndroidBase : TemplateBase { }
    public class ValrinorValuesBase : TemplateBase { }
}
