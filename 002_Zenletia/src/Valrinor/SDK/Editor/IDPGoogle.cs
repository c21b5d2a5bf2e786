/*
 * Builds an Android string-resources XML document holding a list of Google permissions and a web
 * app client id. Set permissions and webappClientId before calling TransformText. It writes each
 * permission as an item inside a string array in list order, then the client id inside a
 * google_web_app_client_id string, and returns the assembled text.
 */
namespace Valrinor.SDK.Editor
{
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPGoogle : IDPGoogleBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("\r\n<resources>\r\n<string-array name=\"google_pemissions\">\r\n\t");
            
            #line 9 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"
 // A null permissions list makes this foreach throw. An empty list leaves the google_pemissions
 // array without items. Each entry becomes one tab-indented item element.
 foreach(string permission in permissions) { 
            
            #line default
            #line hidden
            this.Write("\t<item>");
            
            #line 10 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(permission));
            
            #line default
            #line hidden
            this.Write("</item>\r\n\t");
            
            #line 11 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"
 } 
            
            #line default
            #line hidden
            // Closes the array and opens the client id string, with an XML comment emitted into
            // the output between them.
            this.Write("</string-array>\r\n\r\n<!-- SDK 2.12.0 부터 추가 -->\r\n<string name=\"google_web_app_client" +
                    "_id\">");
            
            #line 15 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"
            // Unlike the Facebook app key, the client id sits directly between its tags with no
            // added whitespace.
            this.Write(this.ToStringHelper.ToStringWithCulture(webappClientId));
            
            #line default
            #line hidden
            this.Write("</string>\r\n</resources>\t");
            return this.GenerationEnvironment.ToString();
        }
        
        #line 18 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPGoogleTemplate.tt"

public string webappClientId { get; set; }
public List<string> permissions { get; set; }

#line default
#line hidden
    }
}
