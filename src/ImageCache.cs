/*
 * Stores downloaded images as files in the app's temporary cache folder and answers whether an
 * image is available there, in a bundled streaming-assets folder, or in the _imanames name list.
 * Writes go first to a temp file with a time-and-random name, which is then moved to the final
 * name only if no image by that name is found, so an existing file is left in place. getCachePath
 * returns a file URL for a cached copy and otherwise a path under the bundled folder. The
 * remaining methods delete cache files, cookies or folder contents, and seed the cache from
 * Tutorial textures in Resources.
 */
using System;
using System.IO;
using UnityEngine;

public class ImageCache
{
	/// <summary>
	/// Base folder for cached images; callers join names to it with a slash.
	/// </summary>
	public static String IMAGECACHE_PATH = Application.temporaryCachePath;
	/// <summary>
	/// Already ends in a slash, so getCachePath appends the name directly while checkImageExists2
	/// adds a second slash.
	/// </summary>
	public static String IMAGECACHE_PATH2 = Application.streamingAssetsPath + "/Gacha_Pic/";
	public bool isLoaded=false;

	/// <summary>
	/// Must be assigned before checkImageExists looks up a name not in the cache, since
	/// Array.IndexOf throws on a null array.
	/// </summary>
	public static String[] _imanames;

    /// <summary>
    /// True when the temp cache holds a non-empty file or the name is in _imanames; the bundled
    /// folder is not consulted here.
    /// </summary>
    public static Boolean checkImageExists(String imgName)
    {
		if (checkImageExists1(imgName)) {
			return true;
		}
		if(Array.IndexOf(_imanames, imgName) != -1){
		   return true;
		}
		return false;
    }

    public static Boolean checkImageExists1(String imgName)
    {
        String imageFullPath = IMAGECACHE_PATH + "/" + imgName;
        
        if (File.Exists(imageFullPath))
        {
			FileInfo info = new FileInfo(imageFullPath);
			
			// A zero-length file is reported as absent.
			if (info.Length == 0)
            {
				return false;
			}
			return true;
		}
		else
        {
			return false;
		}

	}

	public static Boolean checkImageExists2(String imgName)
    {
		String imageFullPath = IMAGECACHE_PATH2 + "/" + imgName;

		if (File.Exists(imageFullPath))
        {
			FileInfo info = new FileInfo(imageFullPath);

			if (info.Length == 0)
            {
				return false;
			}
			return true;
		}
		else
        {
			return false;
		}
		
		
	}

    public static String getCachePath(String imgName)
    {
        if (ImageCache.checkImageExists1(imgName)) {
            return string.Format("file://{0}/{1}", IMAGECACHE_PATH, imgName);
        }else{
			return IMAGECACHE_PATH2 + imgName;
		}
    }

    public static void write2Cache(String imgName, byte[] bytes, RequestImageAction action)
    {
		// Empty data throws ImageNotFoundException carrying the action, so the caller can read its
		// retry state.
		if (bytes.Length <= 0)
		{
			Debug.Log("ImageCache: " + action.retryCount);
			throw new ImageNotFoundException(action.imgName) {action=action};
		}

        String imageFullPath = String.Format("{0}/{1}",IMAGECACHE_PATH, imgName);

        // Any file already at the final path, even an empty one, ends the write without touching
        // it.
        if (File.Exists(imageFullPath))
        {
            return;
        }

		// Temp name from milliseconds since startup plus two random numbers in 0–999, so two
		// writes in the same moment are unlikely to share a file.
		String UnitFoemPath = System.Convert.ToString(Time.time*1000) + "_"  + UnityEngine.Random.Range(0, 1000) + "_"  + UnityEngine.Random.Range(0, 1000);
		String tmpPath = String.Format("{0}/{1}", IMAGECACHE_PATH, UnitFoemPath);

		try{
	        File.WriteAllBytes(tmpPath, bytes);
		}catch(Exception e) {
			Debug.Log("Image Cache Write Exception: " + e.ToString());
			
			try{
				if (File.Exists(tmpPath))
				{
					File.Delete(tmpPath);
				}
			}catch(Exception){
				Debug.LogError("Cache File Delete Error. path:" + tmpPath);
			}
			// The action is marked finished on both the failure and success paths.
			action.isFinished = true;
			throw new CacheException();
		}
		action.isFinished = true;
		// The temp file is renamed only when no usable image exists by then; otherwise it stays in
		// the folder under its temp name.
		if (!ImageCache.checkImageExists(imgName)) {			
			File.Move(tmpPath, imageFullPath);
		}	
	}

	/// <summary>
	/// Plain filesystem path without the file scheme, unlike getCachePath.
	/// </summary>
	public static String getCachePath4FileIO(String imgName)
    {
		return string.Format("{0}/{1}", IMAGECACHE_PATH, imgName);
    }

    public static void DeleteImageCacheAtPath(String imgName) {
        String imageFullPath = IMAGECACHE_PATH + "/" + imgName;
        Debug.Log("Delete File:" + imageFullPath);
        // File.Delete does not throw when the file is already gone.
        File.Delete(imageFullPath);
    }

    public static Boolean CheckImageCacheAvailable() {
		String tmpPath = String.Format("{0}/", IMAGECACHE_PATH);		
		// Only top-level files count; subfolders are ignored.
		String[] files = Directory.GetFiles(tmpPath);	
		return files.Length > 0;		
	}

	public static void DeleteImageCacheAll() {
		String tmpPath = String.Format("{0}/", IMAGECACHE_PATH);		
		String[] files = Directory.GetFiles(tmpPath);
		
		foreach (String file in files) {
			Debug.Log("Delete File:" + file);
			File.Delete(file);
		}
	}

    public static void DeleteImageCacheAll_old()
    {
        String tmpPath = String.Format("{0}/",IMAGECACHE_PATH);
        String[] files = Directory.GetFiles(tmpPath);

        foreach (String file in files)
        {
            Debug.Log("Delete File:" + file);
            File.Delete(file);
        }
    }

    /// <summary>
    /// Deletes files at every depth but keeps the folders; the first exception stops the walk and
    /// is only logged.
    /// </summary>
    public static void DeleteFileRecursive(String path)
    {
        try {
            String[] dirFiles = Directory.GetDirectories(path);
            foreach (String dirFile in dirFiles) {
                DeleteFileRecursive(dirFile);
            }

            String[] files = Directory.GetFiles(path);

            foreach (String file in files)
            {
                Debug.Log("Delete File:" + file);
                File.Delete(file);
            }
        }catch(Exception e) {
            Debug.LogWarning("Delete File Exception : " + e.Message);
        }
    }

    public static void DeleteCookie()
    {
        // Cookies live in a folder next to the cache folder.
        String tmpPath = String.Format("{0}/../Cookies/", IMAGECACHE_PATH);
        String[] files = Directory.GetFiles(tmpPath);

        foreach (String file in files)
        {
            Debug.Log("Delete Cookie:" + file);
            File.Delete(file);
        }
    }

	
	/// <summary>
	/// Same temp-then-move scheme without the empty check or action bookkeeping; write errors reach
	/// the caller.
	/// </summary>
	public static void write2Cache(String imgName, byte[] bytes)
	{
		String imageFullPath = String.Format("{0}/{1}",IMAGECACHE_PATH, imgName);
		
		if (File.Exists(imageFullPath))
		{
			return;
		}

		String UnitFoemPath = System.Convert.ToString(Time.time*1000) + "_"  + UnityEngine.Random.Range(0, 1000) + "_"  + UnityEngine.Random.Range(0, 1000);
		String tmpPath = String.Format("{0}/{1}",IMAGECACHE_PATH, UnitFoemPath);
		
        File.WriteAllBytes(tmpPath, bytes);
		
		if (!ImageCache.checkImageExists(imgName)) {			
			File.Move(tmpPath, imageFullPath);		
		}
	}

	public static void CreateTutorialImageCache()
	{
		// Each texture is encoded to PNG and cached as name.png; a failure on one is logged and
		// the loop moves on.
		UnityEngine.Object[] objArray = Resources.LoadAll("Tutorial", typeof(Texture2D) );
		
		foreach ( UnityEngine.Object obj in objArray )
		{
			try{
				String imgName = obj.name+".png";
				Debug.Log("Tutorial Cache:"+imgName);
				write2Cache( imgName, ((Texture2D)obj).EncodeToPNG() );
			}catch( Exception e )
			{
				Debug.Log(e.Message);
			}
		}
	}
	
}
