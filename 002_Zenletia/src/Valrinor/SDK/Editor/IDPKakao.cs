/*
 * Builds an Android string-resources XML document holding a Kakao client id and client secret,
 * taken from appKey and appSecret. TransformText writes the two strings in that order inside a
 * resources element and returns the assembled text, so both properties should be set first.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    #line 1 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPKakaoTemplate.tt"
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPKakao : IDPKakaoBase
    {
#line hidden
        /// <summary>
        /// Create the template output
        /// </summary>
        public virtual string TransformText()
        {
            this.Write("\r\n<resources>\r\n  <string name=\'kakao_client_id\'>\r\n    ");
            
            #line 9 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPKakaoTemplate.tt"
            // The value is wrapped in a newline and indentation, and that whitespace becomes part
            // of the kakao_client_id resource content.
            this.Write(this.ToStringHelper.ToStringWithCulture(appKey));
            
            #line default
            #line hidden
            this.Write("\r\n  </string>\r\n  <string name=\'kakao_client_secret\'>\r\n\t");
            
            #line 12 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPKakaoTemplate.tt"
            // The secret is written into the returned text as-is, after a newline and a tab that
            // become part of the kakao_client_secret value.
            this.Write(this.ToStringHelper.ToStringWithCulture(appSecret));
            
            #line default
            #line hidden
            this.Write("\r\n  </string>\r\n</resources>\r\n");
            return this.GenerationEnvironment.ToString();
        }
        
        #line 15 "S:\repository\unity-facebook-sdk\Editor\IDPAndroidTemplate\IDPKakaoTemplate.tt"

public string appKey { get; set; }
public string appSecret { get; set; }

#line default
#line hidden
    }
}
