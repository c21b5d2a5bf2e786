namespace Valrinor.SDK.Editor
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "14.0.0.0")]
    public class ManifestPush : ManifestPushBase
    {
        public ManifestPush()
        {
        }
        public virtual string TransformText()
        {
            this.Write("\r\n<receiver\r\n\tandroid:name=\"com.drararen.valrinor.push.NZPushBroadcastReceiver\"\r\n\tandroid:permission=\"com.google.android.c2dm.permission.SEND\" >\r\n\t<intent-filter>\r\n\t\t<action android:name=\"com.google.android.c2dm.intent.RECEIVE\" />\r\n\t\t<category android:name=\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(this.packageName));
            this.Write("\" />\r\n\t</intent-filter>\r\n</receiver>\r\n<meta-data\r\n\tandroid:name=\"com.google.android.gms.version\"\r\n\tandroid:value=\"@integer/google_play_services_version\" />\r\n\r\n<service\r\n\tandroid:name=\"com.drararen.valrinor.push.NZGcmListenerService\"\r\n\tandroid:exported=\"false\" >\r\n\t<intent-filter>\r\n\t<action android:name=\"com.google.android.c2dm.intent.RECEIVE\" />\r\n\t</intent-filter>\r\n\t</service>\r\n<service\r\n\tandroid:name=\"com.drararen.valrinor.push.NZInstanceIDListenerService\"\r\n\tandroid:exported=\"false\">\r\n\t<intent-filter>\r\n\t<action android:name=\"com.google.android.gms.iid.InstanceID\" />\r\n\t</intent-filter>\r\n\t</service>");
            return this.GenerationEnvironment.ToString();
        }

        public string packageName { get; set; }
    }
}
