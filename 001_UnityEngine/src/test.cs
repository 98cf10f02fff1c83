/*
 * Projects a shadow texture: a second, disabled camera renders into a 1024-square RenderTexture,
 * and a Projector's material receives that texture plus the camera's view-projection matrix as
 * "ShadowMatrix". Start finds the scene objects by name and copies the main camera's clip planes
 * and field of view to the projector. Each Update recomputes the matrix, renders the camera by
 * hand and rebinds the texture, and while A is held each frame writes the texture to a PNG under
 * streamingAssetsPath. The helper methods build view and orthographic matrices from a bounding
 * box.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class test : MonoBehaviour
{
    private RenderTexture shadowTexture;
    private Camera camera;
    private Camera camera1;
    private Shader depthShader;
    private Projector proj;

    private Matrix4x4 matVP;
    private Matrix4x4 m_projMatrix;
    public List<Transform> CharactorList;
    // Use this for initialization
	// Use this for initialization
	void Start () 
    {
        depthShader = Shader.Find("depthShader");
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        camera1 = GameObject.Find("Camera").GetComponent<Camera>();
        // Disabled so that it renders only when Update calls Render.
        camera1.enabled = false;

        const int shadowTextureSize = 1024;
        shadowTexture = new RenderTexture(shadowTextureSize, shadowTextureSize, 0,RenderTextureFormat.ARGB32);
        shadowTexture.name = "shadowTexture" + GetInstanceID();

        shadowTexture.isPowerOfTwo = true;
        shadowTexture.hideFlags = HideFlags.None;
        camera1.targetTexture = (RenderTexture)shadowTexture;

        proj = GameObject.Find("GameObject").GetComponent<Projector>();
        proj.nearClipPlane = camera.nearClipPlane;
        proj.farClipPlane = camera.farClipPlane;
        proj.fieldOfView = camera.fieldOfView;

        // GetGPUProjectionMatrix with true adapts the projection for rendering into a texture on
        // the current graphics API; times worldToCameraMatrix it maps world points to the shadow
        // camera's clip space.
        matVP = GL.GetGPUProjectionMatrix(camera1.projectionMatrix, true) * camera1.worldToCameraMatrix;

        proj.material.SetMatrix("ShadowMatrix", matVP);


	}
	
	// Update is called once per frame
	void Update () 
    {
        CreateCameraProjecterMatrix();
        proj.material.SetMatrix("ShadowMatrix", matVP);
        // Matrix and texture are refreshed in the same frame, so the projector samples with
        // matching camera state.
        camera1.Render();
        proj.material.SetTexture("_ShadowTex", shadowTexture);

        if (Input.GetKey(KeyCode.A))
        {
            Texture2D png = new Texture2D(shadowTexture.width, shadowTexture.height);
            // ReadPixels copies from RenderTexture.active, so the shadow texture is made active
            // for the copy and cleared afterwards.
            RenderTexture.active = shadowTexture;
            png.ReadPixels(new Rect(0, 0, shadowTexture.width, shadowTexture.height), 0, 0);
            png.Apply();
            RenderTexture.active = null;
            File.WriteAllBytes(Application.streamingAssetsPath + "/11.png",png.EncodeToPNG());
            Destroy(png);
        }
	}
    private void CreateCameraProjecterMatrix()
    {
        //bounding box vertex
        Vector3 v3MaxInViewSpace = -Vector3.one * 500000.0f;
        Vector3 v3MinInViewSpace =  Vector3.one *  500000.0f;

        for (int i = 0; i < CharactorList.Count; ++i)
        {
            //计算摄像机空间
            Vector3 v3ViewSpacePos = camera1.worldToCameraMatrix.MultiplyPoint3x4(CharactorList[i].position);   
            if(v3ViewSpacePos.x > v3MaxInViewSpace.x)
            {
                v3MaxInViewSpace.x = v3ViewSpacePos.x;
            }
            if(v3ViewSpacePos.y > v3MaxInViewSpace.y)
            {
                v3MaxInViewSpace.y = v3ViewSpacePos.y;
            }
            if(v3ViewSpacePos.z > v3MaxInViewSpace.z)
            {
                v3MaxInViewSpace.z = v3ViewSpacePos.z;
            }
            if(v3ViewSpacePos.x < v3MinInViewSpace.x)
            {
                v3MinInViewSpace.x = v3ViewSpacePos.x;
            }
            if(v3ViewSpacePos.y < v3MinInViewSpace.y)
            {
                v3MinInViewSpace.y = v3ViewSpacePos.y;
            }
            if(v3ViewSpacePos.z < v3MinInViewSpace.z)
            {
                v3MinInViewSpace.z = v3ViewSpacePos.z;
            }
        }
        // maxBoundVert is the box size and w its diagonal length in the view XY plane, e.g. size
        // (3,4,10) gives w = 5.
        Vector3 maxBoundVert = v3MaxInViewSpace - v3MinInViewSpace;
        Vector3 normalVert = maxBoundVert;
        normalVert.z = 0.0f;
        float w = normalVert.magnitude;

        // Same matrix as in Start, taken from the camera's current state.
        matVP = GL.GetGPUProjectionMatrix(camera1.projectionMatrix, true) * camera1.worldToCameraMatrix;
    }
    
    /// <summary>
    /// Rows are the normalised right, up and look axes, and the translation is -dot(axis, pos) so
    /// pos maps to the origin; with world-aligned axes and pos (1,2,3) the translation is
    /// (-1,-2,-3).
    /// </summary>
    private void CreateViewMatrix(ref Matrix4x4 viewMatrix, Vector3 look, Vector3 up, Vector3 right, Vector3 pos)
    {
        look.Normalize();
        up.Normalize();
        right.Normalize();

        float tx = -Vector3.Dot(right, pos);
        float ty = -Vector3.Dot(up, pos);
        float tz = -Vector3.Dot(look, pos);

        viewMatrix.m00 = right.x; viewMatrix.m10 = up.x; viewMatrix.m20 = look.x; viewMatrix.m30 = 0.0f;
        viewMatrix.m01 = right.y; viewMatrix.m11 = up.y; viewMatrix.m21 = look.y; viewMatrix.m31 = 0.0f;
        viewMatrix.m02 = right.z; viewMatrix.m12 = up.z; viewMatrix.m22 = look.z; viewMatrix.m32 = 0.0f;
        viewMatrix.m03 = tx;      viewMatrix.m13 = ty;   viewMatrix.m23 = tz;     viewMatrix.m33 = 1.0f;
    }

    /// <summary>
    /// Maps the box to x and y in [-1,1] and z in [0,1]: x from 2 to 6 gives scale 0.5 and offset
    /// -2, so 2 goes to -1 and 6 to 1; z from 1 to 5 gives d 0.25 and tz -0.25, so 1 goes to 0 and
    /// 5 to 1. Equal min and max on an axis give infinite entries.
    /// </summary>
    private void CreateOrthogonalProjectMatrix(ref Matrix4x4 projectMatrix, Vector3 v3MaxInViewSpace, Vector3 v3MinInViewSpace)
    {
        float w = 2.0f / (v3MaxInViewSpace.x - v3MinInViewSpace.x);
        float h = 2.0f / (v3MaxInViewSpace.y - v3MinInViewSpace.y);

        float tx = -0.5f * (v3MaxInViewSpace.x + v3MinInViewSpace.x) * w;
        float ty = -0.5f * (v3MaxInViewSpace.y + v3MinInViewSpace.y) * h;

        float d = 1.0f / (v3MaxInViewSpace.z - v3MinInViewSpace.z);
        float tz = -v3MinInViewSpace.z * d;

        projectMatrix.m00 = w;    projectMatrix.m01 = 0.0f; projectMatrix.m02 = 0.0f; projectMatrix.m03 = tx;
        projectMatrix.m10 = 0.0f; projectMatrix.m11 = h;    projectMatrix.m12 = 0.0f; projectMatrix.m13 = ty;
        projectMatrix.m20 = 0.0f; projectMatrix.m21 = 0.0f; projectMatrix.m22 = d;    projectMatrix.m23 = tz;
        projectMatrix.m30 = 0.0f; projectMatrix.m31 = 0.0f; projectMatrix.m32 = 0.0f; projectMatrix.m33 = 1.0f;
    }
}
