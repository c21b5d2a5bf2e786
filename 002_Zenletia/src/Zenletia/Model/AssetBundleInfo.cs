/*
 * Describes a bundle by name, version and checksum; progressSplitCount clamps values below 1 to 1
 * (0 or -3 become 1).
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class AssetBundleInfo
    {
        public string bundleName { get; set; }

        public int version { get; set; }

        public int progressSplitCount
        {
            get
            {
                return _progressSplitCount;
            }

            set
            {
                _progressSplitCount = Mathf.Max(value, 1);
            }
        }

        public long checksum;

        /// <summary>
        /// This field is public, so writing it directly skips the clamp.
        /// </summary>
        public int	_progressSplitCount = 1;
    }
}
