/*
 * Before this camera renders, re-renders the scene from a hidden copy of it with a replacement
 * shader into a temporary texture. It then publishes that texture as the global
 * _CameraDepthNormalsTexture. OnPreRender creates the copy and the texture lazily, and OnDisable
 * frees both.
 */
using UnityEngine;

public class CreateDepthNormals : MonoBehaviour {
	RenderTexture depthNormalTexture;
	Camera theCam;
	GameObject shaderCamera;
	
	void OnDisable(){
	    if (shaderCamera!=null) 
	        DestroyImmediate(shaderCamera);
	
	    if(depthNormalTexture!=null)
	    {
	        RenderTexture.ReleaseTemporary(depthNormalTexture);
	        depthNormalTexture = null;
	    }
	}
	
	void OnPreRender(){
	    if (!enabled || !gameObject.active)
	        return;
	
	    if (theCam==null)
	        theCam = GetComponent<Camera>();
	
	    if (depthNormalTexture==null)
	        depthNormalTexture = RenderTexture.GetTemporary(theCam.pixelWidth, theCam.pixelHeight, 16);
	
	    if (!shaderCamera) {
	        shaderCamera = new GameObject("DepthNormalCamera", typeof(Camera));
	        // Disabled so it renders only through the RenderWithShader call below.
	        shaderCamera.camera.enabled = false;
	        shaderCamera.hideFlags = HideFlags.HideAndDontSave;
	    }
	
	    Camera cam = shaderCamera.camera;
	    cam.CopyFrom(theCam);
	    cam.backgroundColor = new Color(0,0,0,0);
	    cam.clearFlags = CameraClearFlags.SolidColor;
	    cam.targetTexture = depthNormalTexture;
	    cam.depth = -2;
	    Shader shader  = Shader.Find("Hidden/Camera-DepthNormalTexture");
	    cam.RenderWithShader(shader, "");
	
	    Shader.SetGlobalTexture("_CameraDepthNormalsTexture", depthNormalTexture);
	}
	
	void Update () {
		
	}
}
