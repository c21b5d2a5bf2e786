/*
 * Produces a Kakao login intent-filter whose data scheme is taken from clientId. TransformText
 * writes the opening markup, the culture-formatted clientId and the closing markup in that order,
 * so clientId should be set before the call.
 */
namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestKakao : ManifestKakaoBase
    {
#line hidden

	    public virtual string TransformText()
        {
            this.Write("\r\n<!-- For Kakao Auth START -->\r\n<intent-filter>\r\n<data android:scheme=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(clientId));
#line default
#line hidden
            // VIEW together with BROWSABLE lets a browser redirect that uses this scheme open the
            // enclosing activity.
            this.Write("\" />\r\n<action android:name=\"android.intent.action.VIEW\" />\r\n<category android:n" +
                    "ame=\"android.intent.category.BROWSABLE\" />\r\n<category android:name=\"android.i" +
                    "ntent.category.DEFAULT\" />\r\n</intent-filter>\r\n<!-- For Kakao Auth END -->");
            return this.GenerationEnvironment.ToString();
        }


        public string clientId { get; set; }
    }

#line default
#line hidden
}
