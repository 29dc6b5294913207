/*
 * Applies an image effect that feeds up to three optional textures and their strengths to a
 * material each rendered frame, then blits the camera image through it. A slot with no texture
 * gets strength 0 and a null texture, so the shader never keeps a texture from an earlier frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class CamFXImage : MonoBehaviour
{
	public Material material;

	public Texture m_Add;
	public float m_AddStrength = 1.0f;
	public Texture m_Mul;
	public float m_MulStrength = 1.0f;
	public Texture m_Tex;
	public float m_TexStrength = 1.0f;

    /// <summary>
    /// Unity calls this after the camera renders, with the rendered image in source and the target
    /// in destination.
    /// </summary>
    public virtual void OnRenderImage(RenderTexture source, RenderTexture destination) {
        if (m_Add) {
            material.SetFloat("_AddUse", m_AddStrength);
            material.SetTexture("_Add", m_Add);
        } else {
            material.SetFloat("_AddUse", 0);
            material.SetTexture("_Add", null);
        }
        
        if (m_Mul) {
            material.SetFloat("_MulUse", m_MulStrength);
            material.SetTexture("_Mul", m_Mul);
        } else {
            material.SetFloat("_MulUse", 0);
            material.SetTexture("_Mul", null);
        }
        
        if (m_Tex) {
            material.SetFloat("_TexUse", m_TexStrength);
            material.SetTexture("_Tex", m_Tex);
        } else {
            material.SetFloat("_TexUse", 0);
            material.SetTexture("_Tex", null);
        }
        
        // The material's shader receives source as its main texture and writes the result into
        // destination.
        Graphics.Blit(source, destination, material);
    }
}
