/*
 * Builds an Android string-resources XML document containing a Google web app client id and a
 * Google app id, written in that order as the google_web_app_client_id and google_app_id strings.
 * Set both properties before calling TransformText, which returns the assembled text.
 */
namespace Valrinor.SDK.Editor {
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "Assets/Plugins/Editor/IDPGoogleGamesTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPGoogleGames : IDPGoogleGamesBase {
        
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText() {
            this.Write("\r\n<resources>\r\n\r\n<string name=\"google_web_app_client_id\">");
            
            #line 9 "Assets/Plugins/Editor/IDPGoogleGamesTemplate.tt"

            // Each value is placed directly between its tags, so any leading or trailing
            // whitespace in the property ends up in the resource value.
            this.Write(this.ToStringHelper.ToStringWithCulture(webappClientId));
            this.Write("</string>\r\n<string name=\"google_app_id\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(appId));
            
            #line default
            #line hidden
            this.Write("</string>\r\n\r\n</resources>\t");
            return this.GenerationEnvironment.ToString();
        }
        
        #line 14 "Assets/Plugins/Editor/IDPGoogleGamesTemplate.tt"

        public string webappClientId { get; set; }
        public string appId { get; set; }
        
#line default
#line hidden
    }
}
