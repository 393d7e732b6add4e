/*
 * Loads one image as a Texture2D, either from the local image cache or from the image host, and
 * writes freshly downloaded images into the cache. Callers set the path with one of the
 * setImagePath methods, then call request2Server or run WaitForNetworkConnection as a coroutine.
 * The coroutine yields on the WWW request, runs doAction to build the texture, then invokes the
 * completion callback. URLs equal to the bare image root, or lacking ".png", never open a
 * connection and end in DummyImageException.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Ionic.Zlib;

public class RequestImageAction : AbstractNetworkAction
{
    public const string DUMMYDATA_PATH = "Textures/Common/image_error";
	public const int 	IMG_SMALL	= 0;
	public const int 	IMG_MIDDLE	= 1;
	public const int 	IMG_BIG		= 2;
	public const int 	IMG_MIDDLE2	= 3;
	
	public const int RETRY_MAX = 2;

	public string imgName = "card_00001_2.png";
	public int imgSize = 2;
	public Texture2D imgTexture = null;
    public int index;
	public int retryCount = 0;
    public bool isFinished = false;
	
	/// <summary>
	/// Indexed by imgSize in setImagePathBySize, so a size type must be 0 to 3, matching the IMG_
	/// constants.
	/// </summary>
	static string[] IMGSIZEDIR	= { "small", "middle", "big", "middle2" };
	
	public RequestImageAction() : base()
	{
	}

    public void request2Server()
    {
        retryCount = 0;
        isFinished = false;

        // A cached copy wins: the url is swapped for the cache path, so only uncached images need
        // a url set beforehand.
        if (ImageCache.checkImageExists(imgName))
        {
            url = ImageCache.getCachePath(imgName);
        }
        else if (url == null || url == string.Empty)
        {
            throw(new Exception("No Image url specified " + imgName));
        }
        openConnection();
    }

    public void cancelConnection()
    {
        disposeWWW();
    }

	protected override void openConnection()
	{
        // The bare image root, as produced by setImagePath with empty parts, is left without a
        // WWW; doAction later reports it as a dummy image.
        if (url == AbstractNetworkAction.IMGHOST + "/img/")
        {
            return;
        }

        if ( urlContainsExpectedExtensions() == false )
        {
            return;
        }

		wwwData = new WWW(url);
		
	}
	
	protected override void doAction( string rawDecryptedData )
	{
        if (url == AbstractNetworkAction.IMGHOST + "/img/")
        {
            imgTexture = getDummyTexture();
            disposeWWW();
            throw (new DummyImageException("Error image. Not Found texture. URL:" + url));
        }

        if (urlContainsExpectedExtensions() == false)
        {
            imgTexture = getDummyTexture();
            disposeWWW();
            throw (new DummyImageException("Error image. Not Found texture. URL:" + url));
        }

        // onlyTextureLoad marks failures that are always rethrown; cacheFail marks a failed cache
        // write, where the downloaded texture is kept instead of being replaced.
        bool onlyTextureLoad = false, cacheFail = false, problem = false;
        try
        {
            if (wwwData == null || !wwwData.isDone)
            {
                onlyTextureLoad = true;
                throw (new Exception("Conncection closed by something wrong"));
            }

            if (!string.IsNullOrEmpty(wwwData.error))
            {
                Debug.LogError("Error image. www error : " + wwwData.error);
                imgTexture = null;
                onlyTextureLoad = true;
                throw (new Exception(wwwData.error));
            }

            imgTexture = wwwData.texture;
            // An 8 by 8 texture is treated as a failed load: the cached file for this name is
            // deleted so the next request downloads it again.
            if ( imgTexture != null && imgTexture.width == 8 &&  imgTexture.height == 8 )
            {
                Debug.LogError("Error image. To avoid question mark texture." + url);
                ImageCache.DeleteImageCacheAtPath(imgName);
                imgTexture = null;
                onlyTextureLoad = true;
                throw (new Exception("Error image:" + url));
            }

            imgTexture.name = imgName;
            imgTexture.Apply(false);

            try
            {
                if (!ImageCache.checkImageExists(imgName))
                {
                    ImageCache.write2Cache(imgName, wwwData.bytes, this);
                }
            }
            catch (Exception ce)
            {
                onlyTextureLoad = true; cacheFail = true;
                throw ce;
            }
        }
        catch (Exception e)
        {
            // Any other exception, such as one thrown by Apply, is only logged, and the WWW is
            // released once retryCount has reached RETRY_MAX.
            if (!cacheFail)
            {
                imgTexture = getDummyTexture();
            }

            if (retryCount >= RETRY_MAX || onlyTextureLoad)
            {
                disposeWWW();
                if (onlyTextureLoad)
                {
                    throw e;
                }
            }
            Debug.Log("Image Cannot be found. Could not write to cache: [" + imgName + "]  msg:" + e.Message );
        }
    }

    public override IEnumerator WaitForNetworkConnection(System.Action<WWW> completed)
    {
        // doAction sets the dummy texture and throws DummyImageException for these URLs.
        if (url == AbstractNetworkAction.IMGHOST + "/img/" ||
            urlContainsExpectedExtensions() == false)
        {
            bDone = 2;
            doAction(null);
            completed(this.wwwData);
            disposeWWW();
            yield break;
        }

        // isCache is true when the image is not yet cached; only then is WaitForDoneProcessEx
        // started on BattleDataManager with TIMEOUT_INTERVAL alongside the yield.
        bool isCache = false;
        if (!ImageCache.checkImageExists(imgName))
        {
            isCache = true;
        }

        if (this.wwwData == null && retryCount < RETRY_MAX)
        {
            openConnection();
        }

        if (this.wwwData != null)
        {
            Debug.Log("Yielding: " + wwwData.url);
        }

        if (isCache)
        {
            BattleDataManager.GetInstance().StartCoroutine(WaitForDoneProcessEx(TIMEOUT_INTERVAL, completed));
            yield return wwwData;
        }
        else
        {
            yield return wwwData;
        }

        if (this.wwwData != null)
        {
            Debug.Log("Yielded: " + wwwData.url);
        }

        // When bDone is already 1 the result is not processed again here; otherwise bDone becomes
        // 2, the texture is built, the callback gets the WWW and the WWW is released.
        if (bDone != 1)
        {
            bDone = 2;

            this.doAction(null);
            completed(this.wwwData);
            disposeWWW();
        }
    }

    public void setImagePathBySize( int sizeType, string imgName )
    {
        // For example, sizeType 1 and "card_1" give imgName "card_1.png" and the url IMGHOST +
        // "/img/card/middle/card_1.png".
        imgName = string.Format( "{0}.png", imgName, sizeType );
        this.imgName = imgName;
        imgSize = sizeType;
        url = AbstractNetworkAction.IMGHOST + "/img/card/" + IMGSIZEDIR[imgSize] + "/" + imgName + additionalInfo();
    }

    public void setImagePath( string imgPath, string imgName )
    {
        this.imgName = imgName;
        url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + "/" + imgName + additionalInfo();
    }
    
    public void setImagePath( string imgPath )
    {
        // The last path segment becomes imgName, so "icon/item/a.png" gives "a.png" as the cache
        // key while the url keeps the full path.
        string[] pathArray = imgPath.Split( new string[]{ "/" },StringSplitOptions.None );
        imgName = pathArray[ pathArray.Length - 1 ];
        url = AbstractNetworkAction.IMGHOST + "/img/" + imgPath + additionalInfo();
    }

    private void loadUsingFileIO()
    {
        // Reads the cached file directly; LoadImage resizes the 0 by 0 placeholder to the image's
        // real dimensions.
        string filePath = ImageCache.getCachePath4FileIO(imgName);
        byte[] imageBytes = File.ReadAllBytes( filePath );
        imgTexture = new Texture2D( 0,0, TextureFormat.RGB24, false );
        imgTexture.LoadImage( imageBytes );
        imgTexture.Apply(false);
        Debug.Log("Tex Size XY:" + imgTexture.width + "x" + imgTexture.height);
    }

    /// <summary>
    /// returns the default "dummy" texture
    /// </summary>
    /// <returns> dummy texture </returns>
    public static Texture2D getDummyTexture()
    {
        return null;
    }

    /// <summary>
    /// A simple text-based url checker to see if the url string 
    /// contains the file extension that is expected at a time of
    /// an image file being an input such as to request for an image.
    /// Expected to return true when the url consists ".png"    
    /// </summary>
    /// <returns></returns>
    private bool urlContainsExpectedExtensions()
    {
        // The match can fall anywhere in the string, so "a.png?v=1" passes while "a.jpg" fails.
        if( url.Contains(".png") == true )
        {
            return true;
        }
        return false;
    }

    private string additionalInfo()
    {
        return string.Empty;
    }
}
