/*
 * Switches a background between its authored scale and an enlarged landscape scale whenever the
 * game's portrait setting changes, and can switch an attached UITexture between Simple and Tiled
 * drawing. The current mode is read from the transform itself: an x scale equal to the authored
 * one counts as portrait.
 */
using UnityEngine;

public class RotateBgScaler : MonoBehaviour
{
    public bool LandscapeDebug = false;
    public bool UITextureTypeUpdate = true;

    /// <summary>
    /// Fetched in Awake only when UITextureTypeUpdate is set, and Update only touches it under the
    /// same flag.
    /// </summary>
    private UITexture m_pTex = null;

    private Vector2 m_vCurScale = Vector2.one;
    private Vector2 m_vLandscapeScale = Vector2.one;

    /// <summary>
    /// Unity関数
    /// MonobehaviourのAwake
    /// </summary>
    /// <returns></returns>
    void Awake()
    {
        m_vCurScale = transform.localScale;
        // Example: an authored scale of (2, 2) with LanscapeRate 1.5 gives a landscape scale of
        // (3, 3).
        m_vLandscapeScale = m_vCurScale * GameDataManager.LanscapeRate;

        if ( UITextureTypeUpdate )
        {
            m_pTex = GetComponent<UITexture>();
        }
    }

    /// <summary>
    /// Recomputes the landscape scale from the authored one and applies it at once only when the
    /// object is already in landscape.
    /// </summary>
    public void SetLandscapeScale( float scaleRate)
    {
        m_vLandscapeScale = m_vCurScale * scaleRate;

        if ( transform.localScale.x != m_vCurScale.x )
        {
            transform.localScale = m_vLandscapeScale;
        }
    }

    /// <summary>
    /// Unity関数
    /// Monobehaviourのアップデートです。
    /// </summary>
    /// <returns></returns>
    void Update()
    {
        if (GameDataManager.GameDatas == null)
        {
            return;
        }

        // LandscapeDebug forces landscape whatever the saved setting is, and nothing happens until
        // game data exists.
        if (GameDataManager.GameDatas.screen_portrait && !LandscapeDebug )
        {
            //縦画面モードに向けた時

            if (transform.localScale.x != m_vCurScale.x )
            {
                transform.localScale = m_vCurScale;

                if ( UITextureTypeUpdate )
                {
                   m_pTex.type = UIBasicSprite.Type.Simple;
                }
                
            }
        }
        else if (!GameDataManager.GameDatas.screen_portrait || LandscapeDebug)
        {
            //横画面モードに向けた時

            if (transform.localScale.x == m_vCurScale.x )
            {
                // Each branch changes the transform only on a change of mode, so later frames do
                // nothing.
                transform.localScale = m_vLandscapeScale;

                if ( UITextureTypeUpdate )
                {
                    m_pTex.type = UIBasicSprite.Type.Tiled;
                }

                
            }
        }
    }
}
