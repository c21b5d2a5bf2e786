/*
 * Downloads a list of asset bundles one after another, then fetches whichever of four intro and
 * boss movie files are not yet stored, while a count, a percentage, a gauge and animated dots and
 * slash show the progress. StartDownload chooses one of three routes: bundles followed by movies,
 * movies only, or immediate completion. Each bundle download starts the next from its success
 * callback. A failed download retries up to three times with gzip turned off, and a final failure
 * shows a popup that reloads the Intro scene. currentUpdateAsset counts both kinds of download, so
 * the label covers their combined total, and CompleteDownload hides the layer and runs the
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zentazo;
using Zenletia.Common;
using Zenletia.Core;
using Zenletia.Model;
using Zenletia.Support;
using UnityEngine;

public class ResourceDownloadLayer : MonoBehaviour
{
	public UISprite progressSprite;

	public UILabel assetCountLabel;

	public UILabel progressRateLabel;

	public UILabel dotLabel;

	public UISprite slashSprite;

	public UIPanel slidePanel;

	public Texture2D gaugeMask;

	public Texture2D gaugeMaskSmall;

	private float currentProgress;

	private int currentUpdateAsset;

	private int accumulatedAssetCount;

	private int totalUpdateAsset;

	private bool downloadStarted;

	private string loadingDot = string.Empty;

	/// <summary>
	/// This is the gauge width in pixels at a progress of 1.
	/// </summary>
	private readonly int progressSpriteWidthMax = 288;

	/// <summary>
	/// The slash sprite's width shrinks toward 334 and then jumps back to 664.
	/// </summary>
	private readonly int minSlashWidth = 334;

	private readonly int maxSlashWidth = 664;

	private List<AssetBundleInfo> assetBundleInfos;

	private Action OnCompleteDownloadCallback;

	private readonly List<MovieType> MOVIE_TYPE_LIST = new List<MovieType>
	{
		MovieType.INTRO,
		MovieType.INTRO_MUTE,
		MovieType.BOSS,
		MovieType.BOSS_MUTE
	};

	private List<MovieType> downloadTargetMovieTypes = new List<MovieType>();

	/// <summary>
	/// The field is static, so once a retry turns gzip off, it stays off for every later download
	/// in the process.
	/// </summary>
	private static bool useGzip = true;

	public void StartDownload(List<AssetBundleInfo> bundleInfoList, Action callback)
	{
		OnCompleteDownloadCallback = callback;
		downloadTargetMovieTypes = GetDownloadTargetMovieTypes();
		if (bundleInfoList != null && bundleInfoList.Count > 0)
		{
			// For example, 5 bundles and 2 missing movies give a total of 7.
			totalUpdateAsset = bundleInfoList.Count + downloadTargetMovieTypes.Count;
			assetBundleInfos = bundleInfoList;
			base.gameObject.SetActive(true);
			downloadStarted = true;
			DownloadAsset(3);
			StartCoroutine("LoopLoadingDot");
			StartCoroutine("LoopLoadingSlash");
		}
		else if (downloadTargetMovieTypes.Count > 0)
		{
			totalUpdateAsset = downloadTargetMovieTypes.Count;
			base.gameObject.SetActive(true);
			downloadStarted = true;
			StartCoroutine("DownloadMovies");
		}
		else
		{
			CompleteDownload();
		}
	}

	private void Update()
	{
		if (downloadStarted)
		{
			if (assetCountLabel != null)
			{
				// The label shows the 1-based number of the item in progress, capped at the total;
				// after 2 of 7 items it reads (3/7).
				assetCountLabel.text = string.Format("({0}/{1})", Mathf.Min(currentUpdateAsset + 1, totalUpdateAsset), totalUpdateAsset);
			}
			if (progressRateLabel != null)
			{
				progressRateLabel.text = string.Format("{0}%", (currentProgress * 100f).ToString("N0"));
			}
			if (progressSprite != null)
			{
				int num = Mathf.FloorToInt((float)progressSpriteWidthMax * currentProgress);
				// The gauge stays hidden until the fill exceeds half the sprite's minimum width.
				// Once shown, it is at least minWidth + 10 wide, and fills under minWidth + 50 use
				// the small mask.
				if (num > progressSprite.minWidth / 2)
				{
					progressSprite.enabled = true;
					slashSprite.enabled = true;
					progressSprite.width = Mathf.Max(progressSprite.minWidth + 10, num);
					if (progressSprite.width < progressSprite.minWidth + 50)
					{
						slidePanel.clipTexture = gaugeMaskSmall;
					}
					else
					{
						slidePanel.clipTexture = gaugeMask;
					}
				}
				else
				{
					progressSprite.enabled = false;
					slashSprite.enabled = false;
				}
			}
			LoopLoadingSlash();
		}
	}

	private IEnumerator LoopLoadingDot()
	{
		while (true)
		{
			if (loadingDot.Length > 2)
			{
				loadingDot = string.Empty;
			}
			else
			{
				loadingDot += ".";
			}
			dotLabel.text = loadingDot;
			yield return new WaitForSeconds(0.6f);
		}
	}

	private void LoopLoadingSlash()
	{
		if (null == slashSprite)
		{
			return;
		}
		// The slash shrinks by about 200 px per second; at 60 fps that is floor(3.33) = 3 px per
		// frame.
		if ((float)slashSprite.width - Mathf.FloorToInt(Time.deltaTime * 200f) > (float)minSlashWidth)
		{
			slashSprite.width -= Mathf.FloorToInt(Time.deltaTime * 200f);
		}
		else
		{
			slashSprite.width = maxSlashWidth;
		}
	}

	private void CompleteDownload()
	{
		if (base.gameObject != null)
		{
			base.gameObject.SetActive(false);
		}
		// The callback is invoked without a null check, so callers of StartDownload must supply
		// one.
		OnCompleteDownloadCallback();
	}

	private void DownloadAsset(int retry = 0)
	{
		SingletonGameobject<AssetBundleManager>.instance.DownloadAssetBundle(useGzip, assetBundleInfos[currentUpdateAsset], delegate(float progress)
		{
			// The bundle's fractional progress is multiplied by its progressSplitCount, so with a
			// split count of 1 it is the plain 0 to 1 fraction.
			currentProgress = progress * (float)assetBundleInfos[currentUpdateAsset].progressSplitCount;
		}, delegate(AssetBundleInfo a)
		{
			SingletonGameobject<AssetBundleManager>.instance.ResetLoadedBundles(string.Format("{0}.bundle", assetBundleInfos[currentUpdateAsset].bundleName.ToLower()));
			accumulatedAssetCount += assetBundleInfos[currentUpdateAsset].progressSplitCount;
			currentUpdateAsset++;
			// Bundles are finished once the index reaches the total minus the movie count, which
			// equals the number of bundles.
			if (currentUpdateAsset >= totalUpdateAsset - downloadTargetMovieTypes.Count)
			{
				if (downloadTargetMovieTypes.Count > 0)
				{
					StartCoroutine("DownloadMovies");
				}
				else
				{
					CompleteDownload();
				}
			}
			else
			{
				// Each new bundle starts with the full three retries.
				DownloadAsset(3);
			}
		}, delegate(Exception e)
		{
			string content = "네트워크 에러가 발생했습니다.\n네트워크 상태를 확인해 주세요.";
			// A wrong file size goes straight to the popup, while other errors retry with gzip off
			// until retry reaches 0.
			if (e is FileDownloader.FileDownloadWrongFileSizeException)
			{
				content = "자료를 받는 중 오류가 발생했어요.\n다시 시도해주세요.";
			}
			else if (retry > 0)
			{
				useGzip = false;
				DownloadAsset(retry - 1);
				return;
			}
			SceneManager.instance.ShowPopup(PopupLayer.PopupType.GENERAL, SceneManager.HidePrevLayerType.NONE, content, UIWidget.Pivot.Center, delegate
			{
				// Closing the popup sets the flag that skips the intro animation and then reloads
				// the Intro scene.
				AlwaysOnMonoBehaviour<SharedData>.instance.skipIntroAnimation = true;
				SceneManager.instance.GoToScene("Intro");
			});
		});
	}

	private IEnumerator DownloadMovies()
	{
		int i = 0;
		while (i < downloadTargetMovieTypes.Count)
		{
			// Inserts a slash only when the CDN address lacks a trailing one.
			WWW www = new WWW(SdkManager.instance.movieCdnAddress + (SdkManager.instance.movieCdnAddress.EndsWith("/") ? MovieManager.MovieFilename(downloadTargetMovieTypes[i]) : ("/" + MovieManager.MovieFilename(downloadTargetMovieTypes[i]))));
			while (!www.isDone)
			{
				currentProgress = www.progress;
				yield return null;
			}
			// A failed movie is logged and skipped; the loop continues and completion is still
			// reached.
			if (www.error == null)
			{
				string moviePath = MovieManager.MoviePath(downloadTargetMovieTypes[i]);
				File.WriteAllBytes(moviePath, www.bytes);
				if (downloadTargetMovieTypes[i] == MovieType.INTRO || downloadTargetMovieTypes[i] == MovieType.INTRO_MUTE)
				{
					// Only the intro movies record the current intro movie version in PlayerPrefs.
					PlayerPrefs.SetString("introMovieVersion", AlwaysOnMonoBehaviour<SharedData>.instance.introMovieVersion);
					PlayerPrefs.Save();
				}
				Zentazo.Logger.LogError("Movie Download Success! " + downloadTargetMovieTypes[i]);
			}
			else
			{
				Zentazo.Logger.LogError("Movie Download Fail! " + downloadTargetMovieTypes[i]);
			}
			www.Dispose();
			// Advances the shared counter so the label continues on from the bundle count.
			currentUpdateAsset++;
			int num = i + 1;
			i = num;
		}
		CompleteDownload();
	}

	/// <summary>
	/// Keeps the order INTRO, INTRO_MUTE, BOSS, BOSS_MUTE and drops each type that MovieManager
	/// reports as already stored.
	/// </summary>
	private List<MovieType> GetDownloadTargetMovieTypes()
	{
		List<MovieType> list = new List<MovieType>();
		for (int i = 0; i < MOVIE_TYPE_LIST.Count; i++)
		{
			if (MovieManager.ExistMovie(MOVIE_TYPE_LIST[i]))
			{
				continue;
			}
			list.Add(MOVIE_TYPE_LIST[i]);
		}
		return list;
	}
}
