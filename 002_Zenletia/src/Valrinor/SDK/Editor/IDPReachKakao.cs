namespace Valrinor.SDK.Editor {
[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class IDPReachKakao : IDPReachKakaoBase {
        public IDPReachKakao() {
        }
        public virtual string TransformText() {
            this.Write("\r\n<resources>\r\n    <string name=\"kakao_app_key\">");
            this.Write(this.ToStringHelper.ToStringWithCulture(appKey));
            this.Write("</string>\r\n\t<string name=\"kakaotalk_host\">kakaotalk</string>\r\n\t<string name=\"kakaolink_host\">kakaolink</string>\r\n\t<string name=\"kakaostory_host\">kakaostory</string>\r\n    <string name=\"kakao_scheme\">kakao");
            this.Write(this.ToStringHelper.ToStringWithCulture(appKey));
            this.Write("</string>\r\n</resources>\r\n\r\n\t\r\n    ");
            return this.GenerationEnvironment.ToString();
        }
        public string appKey { get; set; }
    }
}
