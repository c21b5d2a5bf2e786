/*
 * Base class for rows of a recycled list. Subclasses redraw in UpdateInfo, take new data and an
 * index in Reposition, and load photos in ShowPicture. This class resets the photo to its
 * placeholder and writes names.
 */
using UnityEngine;
using Zenletia.Support;

namespace Zenletia.World
{
	public abstract class ListReuseItem : MonoBehaviour
	{
		public GameObject defaultPicture;
		public GameObject picture;
		protected bool isLoadPicture = false;
		protected string profileUrl;
		public UILabel nameForDisplay;
		public UILabel nameForLength;

		public abstract void UpdateInfo();
		public abstract void Reposition(int index, object obj);
		public abstract void ShowPicture();

		public virtual void InitLoadPicture()
		{
			isLoadPicture = false;
			defaultPicture.SetActive(true);
			picture.SetActive(false);
		}

		/// <summary>
		/// Writes the same formatted nickname to both labels, one shown to the user and one kept
		/// for sizing.
		/// </summary>
		protected void DisplayName(string nameStr)
		{
			string displayName = ZenleTiaUtils.DisplayNickname(nameStr, 0);
			nameForDisplay.text = displayName;
			nameForLength.text = displayName;
		}
	}
}
