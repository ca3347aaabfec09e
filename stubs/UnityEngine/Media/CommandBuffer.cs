// Stand-in for Unity's UnityEngine.Rendering types: a CommandBuffer accepts commands and records none, since nothing is rendered.
using System;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        UseProxyVolume = 2,
        CustomProvided = 4
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1,
        BlendProbesAndSkybox = 2,
        Simple = 3
    }

    public enum CameraEvent
    {
        BeforeDepthTexture = 0,
        AfterDepthTexture = 1,
        BeforeDepthNormalsTexture = 2,
        AfterDepthNormalsTexture = 3,
        BeforeGBuffer = 4,
        AfterGBuffer = 5,
        BeforeLighting = 6,
        AfterLighting = 7,
        BeforeFinalPass = 8,
        AfterFinalPass = 9,
        BeforeForwardOpaque = 10,
        AfterForwardOpaque = 11,
        BeforeImageEffectsOpaque = 12,
        AfterImageEffectsOpaque = 13,
        BeforeSkybox = 14,
        AfterSkybox = 15,
        BeforeForwardAlpha = 16,
        AfterForwardAlpha = 17,
        BeforeImageEffects = 18,
        AfterImageEffects = 19,
        AfterEverything = 20
    }

    public enum BuiltinRenderTextureType
    {
        None = 0,
        CurrentActive = 1,
        CameraTarget = 2,
        Depth = 3,
        DepthNormals = 4,
        ResolvedDepth = 5,
        GBuffer0 = 10,
        GBuffer1 = 11,
        GBuffer2 = 12,
        GBuffer3 = 13,
        Reflections = 14,
        MotionVectors = 15
    }

    public struct RenderTargetIdentifier
    {
        readonly BuiltinRenderTextureType m_Type;
        readonly int m_NameID;
        readonly Texture m_Texture;

        public RenderTargetIdentifier(BuiltinRenderTextureType type)
        {
            m_Type = type;
            m_NameID = -1;
            m_Texture = null;
        }

        public RenderTargetIdentifier(int nameID)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = nameID;
            m_Texture = null;
        }

        public RenderTargetIdentifier(Texture texture)
        {
            m_Type = BuiltinRenderTextureType.None;
            m_NameID = -1;
            m_Texture = texture;
        }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
        public static implicit operator RenderTargetIdentifier(string name) { return new RenderTargetIdentifier(Shader.PropertyToID(name)); }
        public static implicit operator RenderTargetIdentifier(Texture texture) { return new RenderTargetIdentifier(texture); }
    }

    /// <summary>
    /// Every method has an empty body, so name is the only state kept; Unity's CommandBuffer
    /// records each call as a command to run later, Clear removes those commands and GetTemporaryRT
    /// allocates a texture.
    /// </summary>
    public class CommandBuffer : IDisposable
    {
        public string name = "";

        public void Clear() { }
        public void Dispose() { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void SetRenderTarget(RenderTargetIdentifier[] colors, RenderTargetIdentifier depth) { }
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass, MaterialPropertyBlock properties) { }
    }
}
