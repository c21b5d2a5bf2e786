namespace Valrinor.SDK.Editor
{
    using System;
    using System.Collections.Generic;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class Permissions : PermissionsBase
    {
        public Permissions()
        {
        }
        public virtual string TransformText()
        {
            this.Write("\r\n<!-- ValrinorCommon -->\r\n<uses-permission android:name=\"android.permission.INTERNET\" />\r\n<uses-permission android:name=\"android.permission.ACCESS_NETWORK_STATE\" />\r\n<!-- /ValrinorCommon -->\r\n\r\n");
            if (platforms.Contains("push"))
            {
                this.Write("<!-- Push -->\r\n<uses-permission android:name=\"android.permission.GET_ACCOUNTS\" />\r\n<uses-permission android:name=\"android.permission.USE_CREDENTIALS\" />\r\n<uses-permission android:name=\"android.permission.WAKE_LOCK\" />\r\n<uses-permission android:name=\"android.permission.VIBRATE\" />\r\n<uses-permission android:name=\"com.google.android.c2dm.permission.RECEIVE\" />\r\n<permission\r\n\tandroid:name=\"");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.packageName));
                this.Write(".permission.C2D_MESSAGE\"\r\n\tandroid:protectionLevel=\"signature\" />\r\n<uses-permission android:name=\"");
                this.Write(this.ToStringHelper.ToStringWithCulture(this.packageName));
                this.Write(".permission.C2D_MESSAGE\" />\r\n<!-- /Push -->\r\n");
            }
            this.Write("\r\n");
            if (platforms.Contains("google"))
            {
                this.Write("<!-- Google -->\r\n<uses-permission android:name=\"android.permission.GET_ACCOUNTS\" />\r\n<uses-permission android:name=\"android.permission.USE_CREDENTIALS\" />\r\n<!-- /Google -->\r\n");
            }
            this.Write("\r\n");
            if (platforms.Contains("kakao2;"))
            {
                this.Write("<!-- For Kakao2 Auth START -->\r\n<!-- For Kakao2 Auth START -->\r\n");
            }
            this.Write("\r\n");
            if (platforms.Contains("kakao") || platforms.Contains("Kakao"))
            {
                this.Write("<!-- For Kakao Auth START -->\r\n<uses-permission android:name=\"android.permission.WRITE_EXTERNAL_STORAGE\" />\r\n<uses-permission android:name=\"android.permission.READ_EXTERNAL_STORAGE\" />\r\n<!-- For Kakao Auth START -->\r\n");
            }
            this.Write("\r\n");
            if (platforms.Contains("reachkakao"))
            {
                this.Write("<!-- For REACH Kakao Auth START -->\r\n<uses-permission android:name=\"android.permission.RECEIVE_SMS\" />\r\n<uses-feature android:name=\"android.hardware.telephony\" android:required=\"false\"/>\r\n<!-- For REACH Kakao Auth START -->\r\n\r\n<!-- ValrinorUserDefinedPermissions -->\r\n");
                foreach (string permission in permissions) {
                    this.Write("<uses-permission android:name=\"android.permission.");
                    this.Write(this.ToStringHelper.ToStringWithCulture(permission));
                    this.Write("\" />\r\n");
                }
                this.Write("<!-- /ValrinorUserDefinedPermissions -->\r\n\r\n");
            }
            return this.GenerationEnvironment.ToString();
        }

        public string platforms { get; set; }

        public string packageName { get; set; }

        public List<string> permissions { get; set; }
    }
}
