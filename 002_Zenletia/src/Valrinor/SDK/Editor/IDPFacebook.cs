/*
 * Builds an Android string-resources XML document that carries a Facebook app id and a list of
 * read permissions. Callers set appKey and permissions, then call TransformText. It writes a fixed
 * resources header, then the app key inside a facebook_app_id string, then one item per permission
 * inside a string array, then the closing tags, and returns the assembled text.
 */
namespace Valrinor.SDK.Editor
{
    using System.Collections.Generic;
    
    
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPFacebook : IDPFacebookBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("\r\n<resources>\r\n  <string name=\'facebook_app_id\'>\r\n    ");
            
            #line 9 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"
            // The key is written between a newline-plus-indent on each side, so that whitespace
            // becomes part of the facebook_app_id resource value.
            this.Write(this.ToStringHelper.ToStringWithCulture(appKey));
            
            #line default
            #line hidden
            this.Write("\r\n  </string>\r\n  <string-array name=\"facebook_read_pemissions\">\r\n\t");
            
            #line 12 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"
 // permissions must be set before the call, because foreach over a null list throws. An empty list
 // yields a string array with no items, and ["email","public_profile"] yields two item elements in
 // that order.
 foreach(string permission in permissions) { 
            
            #line default
            #line hidden
            this.Write("\t<item>");
            
            #line 13 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"
            this.Write(this.ToStringHelper.ToStringWithCulture(permission));
            
            #line default
            #line hidden
            this.Write("</item>\r\n\t");
            
            #line 14 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"
 } 
            
            #line default
            #line hidden
            this.Write("  </string-array>\r\n</resources>\r\n");
            // Returns whatever GenerationEnvironment holds after the Write calls above.
            return this.GenerationEnvironment.ToString();
        }
        
        #line 17 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPFacebookTemplate.tt"

public string appKey { get; set; }
public List<string> permissions { get; set; }

#line default
#line hidden
    }
}
