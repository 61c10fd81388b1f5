/*
 * Renders the scene into a RenderTexture from a helper camera that follows the main camera, and
 * feeds that texture to this object's mesh or particle material. Start picks the material and
 * builds the camera. Update copies the main camera's pose and rebinds the texture each frame, and
 * OnDestroy removes the helper camera.
 */
using UnityEngine;

public class AirDistort : MonoBehaviour {
    public RenderTexture texture;
    private Material material;
    GameObject extraCamera;

    void Start()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
           material = GetComponent<MeshRenderer>().material;
        }
        else if (GetComponent<ParticleSystem>() != null)
        {
            material = GetComponent<ParticleSystem>().renderer.material;
        }
        else
            return;
        // The helper camera is only built when a mesh or particle material was found; otherwise
        // Update does nothing.
        extraCamera = new GameObject("extraCamera");
        Camera extraCameraComp = extraCamera.AddComponent<Camera>();
        extraCameraComp.fieldOfView = Camera.main.fieldOfView;
        extraCameraComp.backgroundColor = Camera.main.backgroundColor;
        // A mask of 1 selects layer 0 alone, so only objects on that layer reach the texture.
        extraCameraComp.cullingMask = 1;
        extraCameraComp.targetTexture = this.texture;
    }

    void Update()
    {
        if (extraCamera == null || material == null)
            return;
        extraCamera.transform.position = Camera.main.transform.position;
        extraCamera.transform.rotation = Camera.main.transform.rotation;
        material.SetTexture("_RenderTex", this.texture);
    }

    void OnDestroy()
    {
        GameObject.Destroy(extraCamera);
    }
}
