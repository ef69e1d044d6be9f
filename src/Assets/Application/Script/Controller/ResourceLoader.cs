/*
 * Loads textures, audio clips or raw bytes by relative path. It prefers a copy under the local
 * root; otherwise it downloads from the server root and writes the result to that local path so
 * later loads find it there. DownLoad and Load assign a sequence number and start the load
 * coroutine, which reports through the callback that matches the current resource type. DownLoad
 * with a list runs group_download, which feeds the files to load one at a time. Both roots are
 * static and shared by every loader, so SetResourcePath must be called first. A single-file loader
 * destroys its own GameObject once it has reported its result.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class ResourceLoader : MonoBehaviour
{
	/// <summary>
	/// Selects which callback receives the result, and the Load overload also uses the member name
	/// as a folder name in the path.
	/// </summary>
	public enum eResourceType
	{
        texture,
        audio,
        bytes

	};

    /// <summary>
    /// Each callback gets the sequence number of its request, so a caller with several loads in
    /// flight can match results. The resource is null when the load fails, or when returnData is
    /// false for a server-loaded texture or clip.
    /// </summary>
    public System.Action<int, Texture2D> TextureLoadEnd = null;

    public System.Action<int, AudioClip> AudioLoadEnd = null;

    public System.Action<int, byte[]> BytesLoadEnd = null;


    private bool IS_DEBUG = false;

    /// <summary>
    /// Counter shared by all loaders and raised once per DownLoad or Load call; m_sSeqId holds the
    /// number of this loader's current request.
    /// </summary>
    private static int s_sSeqId = 0;

    private int m_sSeqId = 0;
    /// <summary>
    /// Kept per instance rather than passed to load, so a loader handles one resource type at a
    /// time, and a later DownLoad with another type changes how pending loads report.
    /// </summary>
    private eResourceType m_eResourceType;

    private static string s_pLocalRootPath = string.Empty;
    private static string s_pServerRootPath = string.Empty;

    /// <summary>
    /// m_bGroupDownload stops load from destroying the GameObject between list items. m_bIsLoad is
    /// true while a load coroutine runs, and group_download waits on it.
    /// </summary>
    private bool m_bGroupDownload = false;
    private bool m_bIsLoad = false;


    public static string LocalRootPath
    {
        get { return s_pLocalRootPath; }
    }

    public static string ServerRootPath
    {
        get { return s_pServerRootPath; }
    }


    /// <summary>
    /// Both roots are joined to the file path by plain concatenation with no separator added, so
    /// for example "/data/" + "img/a.png" gives "/data/img/a.png".
    /// </summary>
    public static void SetResourcePath( string localRootPath , string serverRootPath )
    {
        s_pLocalRootPath = localRootPath;
		s_pServerRootPath = serverRootPath;
    }

    public int SeqIndex
    {
        get { return m_sSeqId; }
    }

    public static int SequenceIndex
    {
        get { return s_sSeqId; }
    }

	/// <summary>
	/// Loads a single file with returnData forced to true and no delay.
	/// </summary>
	public void DownLoad( eResourceType type , string filePath )
	{
		s_sSeqId++;
		m_sSeqId = s_sSeqId;
        m_eResourceType = type;
        StartCoroutine( load( filePath , s_sSeqId , true , 0.0f) );
	}

    /// <summary>
    /// Example: with the shared counter at 4, this call raises it to 5, and a three-file list is
    /// reported with the numbers 5, 6 and 7.
    /// </summary>
    public void DownLoad( eResourceType type , List<string> filePathList , bool returnData = true , float delay = 0.0f)
    {
        m_bGroupDownload = true;
        
        m_eResourceType = type;

        s_sSeqId++;
        m_sSeqId = s_sSeqId;

        StartCoroutine( group_download( filePathList , returnData , delay) );
    }

    /// <summary>
    /// Loads the files in list order, one at a time. StartCoroutine runs load up to its first
    /// yield, which has already set m_bIsLoad, so the loop then waits a frame at a time until that
    /// load clears the flag. Every file after the first waits delay seconds before it starts, and
    /// an empty list ends at once without any callback.
    /// </summary>
    private IEnumerator group_download( List<string> filePathList , bool returnData , float delay = 0.0f )
    {
        int sCnt = filePathList.Count;
        int sIndex = 0;
        int sSeqIndex = s_sSeqId;

        while ( true )
        {
            if ( !m_bIsLoad )
            {
                if ( sIndex < sCnt )
                {
                    // Keeps SeqIndex equal to the number of the file now being loaded.
                    m_sSeqId = sSeqIndex;

                    if ( IS_DEBUG )
                    {
                        Debug.Log( "process = " + sSeqIndex + " path = " + filePathList[ sIndex ] );
                    }

                    StartCoroutine( load( filePathList[ sIndex ] , sSeqIndex , returnData , ( sIndex == 0 ? 0.0f : delay ) ) );
 
                    sSeqIndex++;
                    sIndex++;
                }
                else
                {                                       
                    break;
                }
            }
            else
            {
                yield return null;
            }
        }
        
    }



    public void Load( eResourceType type , string filePath )
    {
        s_sSeqId++;
        m_sSeqId = s_sSeqId;
        m_eResourceType = type;

		// Builds a path such as resource/texture/bg.png from the enum member name.
		string pPath = string.Format("{0}/{1}/{2}", "resource" , type , filePath );


        StartCoroutine(load( pPath , s_sSeqId , true));
    }
    
    /// <summary>
    /// Takes the result from the local file if it exists, otherwise from the server, and in either
    /// case invokes the callback for m_eResourceType once with seqIndex. returnData only affects
    /// server-loaded textures and clips; local loads and bytes always return their data.
    /// </summary>
    private IEnumerator load( string filePath , int seqIndex , bool returnData = true , float delay = 0.0f)
    {
        m_bIsLoad = true;

        // Even a zero delay yields here, so the result never arrives in the same frame as the
        // call.
        yield return new WaitForSeconds(delay);

        // Backslashes are deleted rather than converted, so only forward slashes remain as
        // separators.
        filePath = filePath.Replace("\\", string.Empty);
        string pPath = s_pLocalRootPath + filePath;

        if (IS_DEBUG)
        {
            Debug.Log(pPath);
        }

        if (File.Exists(pPath))
        {
            //ローカルにあった場合
            switch (m_eResourceType)
            {
                case eResourceType.texture:

                    using (WWW www = new WWW("file://" + pPath))
                    {
                        yield return www;
                        
                        if (TextureLoadEnd != null)
                        {
                            TextureLoadEnd(seqIndex, www.error == null ? www.texture : null);
                        }
                    }

                    break;

                case eResourceType.audio:

                    using (WWW www = new WWW("file://" + pPath))
                    {
                        yield return www;

                        AudioClip pClip = null;

                        if (www.error == null)
                        {
                            pClip = www.audioClip;
                        }

                        if (AudioLoadEnd != null)
                        {
                            AudioLoadEnd(seqIndex, pClip);
                        }
                    }
                    
                    break;

                case eResourceType.bytes:
                    // Raw bytes are read directly, with no frame yielded.
                    byte[] pByteData = File.ReadAllBytes(pPath);
                    if (BytesLoadEnd != null)
                    {
                        BytesLoadEnd(seqIndex, pByteData);
                    }
                    break;

            }
        }
        else
        {
            //ローカルに無かった場合はサーバからとってくる

			string pDownloadPath = s_pServerRootPath + filePath ;
			// Creates any missing folders so the WriteAllBytes calls below can save the download.
			Directory.CreateDirectory( Path.GetDirectoryName( pPath ) );

            using (WWW www = new WWW(pDownloadPath))
            {
                yield return www;

                if (www.error == null)
                {
                    switch (m_eResourceType)
                    {
                        case eResourceType.texture:

                            // The callback runs before the file is written, so the caller gets its
                            // texture even if the save then fails.
                            Texture2D pRetTex = (returnData) == true ? www.texture : null;
                            if (TextureLoadEnd != null)
                            {
                            TextureLoadEnd(seqIndex, pRetTex);
                            }
                            
                            File.WriteAllBytes(pPath, www.bytes);
                            break;

                        case eResourceType.audio:

                            byte[] pAudioData = www.bytes;

                            // A failed audio save is only logged, so the clip is still reported.
                            try
                            {
                                File.WriteAllBytes( pPath , pAudioData );
                            }
                            catch( System.Exception e )
                            {
                                Debug.Log( e.Message );
                            }

                            AudioClip pRetClip = ( returnData ) == true ? www.audioClip : null;
                            if ( AudioLoadEnd != null )
                            {
                                AudioLoadEnd( seqIndex , pRetClip );
                            }
                            
                            break;

                        case eResourceType.bytes:

                            byte[] pByteData = www.bytes;

                            // The bytes are saved to the local path before the callback runs.
                            File.WriteAllBytes(pPath, pByteData);
                            if (BytesLoadEnd != null)
                            {
                                BytesLoadEnd(seqIndex, pByteData);
                            }

                            break;
                    }
                }
                else
                {
                    // On a download error the matching callback still fires with null, so the
                    // caller always hears back.
                    if (IS_DEBUG)
                    {
                        Debug.LogWarning("file is undefinde... path = " + pDownloadPath );
                        Debug.LogWarning(www.error);
                    }

                    switch (m_eResourceType)
                    {
                        case eResourceType.texture:
                            if (TextureLoadEnd != null)
                            {
                                TextureLoadEnd(seqIndex, null);
                            }
                            break;

                        case eResourceType.audio:
                            if (AudioLoadEnd != null)
                            {
                                AudioLoadEnd(seqIndex, null);
                            }
                            break;

                        case eResourceType.bytes:
                            if (BytesLoadEnd != null)
                            {
                                BytesLoadEnd(seqIndex, null);
                            }
                            break;

                    }
                }
            }

            

        }

        // Cleared after the callback, so group_download starts the next file on its next frame.
        m_bIsLoad = false;

        // Single-file loaders remove themselves, while group loaders stay alive.
        if ( !m_bGroupDownload )
        {            
            Destroy(this.gameObject);
        }
        
    }
}
