/*
 * Builds new Standard-shader materials from a single colour. Each call returns a fresh Material
 * owned by the caller, so callers either reuse it or destroy it.
 */
using UnityEngine;

namespace SYMETIA
{
    /// <summary>
    /// Flat-colour material helpers: tinted Standard materials, with emission
    /// for glowing effects.
    /// </summary>
    public static class Cp67Util
    {
        public static Material FlatMaterial(Color c, float metallic = 0f, float smoothness = 0.4f)
        {
            var mat = new Material(Shader.Find("Standard"));
            mat.color = c;
            mat.SetFloat("_Metallic", metallic);
            mat.SetFloat("_Glossiness", smoothness);
            return mat;
        }

        public static Material EmissiveMaterial(Color c)
        {
            var mat = new Material(Shader.Find("Standard"));
            mat.color = c;
            mat.EnableKeyword("_EMISSION");
            // The 2.2 factor pushes the emission beyond the base colour, so the surface glows
            // brighter than its tint.
            mat.SetColor("_EmissionColor", c * 2.2f);
            return mat;
        }
    }
}
