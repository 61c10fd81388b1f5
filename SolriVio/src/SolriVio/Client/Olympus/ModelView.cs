/*
 * Renders a 3D model into this object's UITexture through an off-screen camera. ShowModel moves
 * the model to a fixed spot and puts it on the "ModelView" layer. It also lazily creates a camera
 * that draws only that layer and a temporary render texture that the UITexture displays. The
 * camera is placed in front of the model at the set distance and looks back at it. Dispose hands
 * back the texture and destroys the camera.
 */
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    [RequireComponent(typeof(UITexture))]
    public class ModelView : MonoBehaviour
    {
        /// <summary>
        /// Side length in pixels of the square render texture; textureSize only sizes the displayed
        /// widget.
        /// </summary>
        private const int rtSize = 1024;

        public GameObject model;

        public float distance = 4f;
        public int yawAngle = -20;
        public int textureSize = 512;

        /// <summary>
        /// Written into the material's _TintColor alpha only when the render texture is first
        /// created, so later changes take effect only after Dispose and a new ShowModel.
        /// </summary>
        public float alpha = 1;

        private GameObject prevModel;

        private GameObject cameraOb;

        private RenderTexture rt;

        /// <summary>
        /// The model's facing with zero local rotation, taken before the yaw is applied; the camera
        /// is aligned to it, so the yaw turns the model relative to the camera.
        /// </summary>
        private Vector3 originModelForward;

        private void Start()
        {
        }

        private void OnEnable()
        {
        }

        private void Update()
        {
        }

        /// <summary>
        /// Releases the temporary texture and destroys the camera, and clears cameraOb and
        /// rt.
        /// </summary>
        public void Dispose()
        {
            Destroy(cameraOb);
            cameraOb = null;
            RenderTexture.ReleaseTemporary(rt);
            rt = null;
            model = null;
            prevModel = null;
        }

        private void OnDisable()
        {
        }


        #region Ensures

        private void ensureCamera()
        {
            if (cameraOb != null) return;

            cameraOb = new GameObject("ModelViewCamera");
            Camera cam = cameraOb.AddComponent<Camera>();
            // Restricting the mask means this camera draws only objects on the ModelView layer.
            cam.cullingMask = 1 << LayerMask.NameToLayer("ModelView");
            cam.backgroundColor = new Color(0, 0, 0, 0);
        }

        private void ensureRenderTexture()
        {
            if (rt != null) return;
            ensureCamera();

            // A temporary 1024x1024 texture with a 16-bit depth buffer; it must be handed back
            // through ReleaseTemporary, which Dispose does.
            rt = RenderTexture.GetTemporary(rtSize, rtSize, 16);
            rt.antiAliasing = 8;
            cameraOb.camera.targetTexture = rt;

            UITexture uiTexture = GetComponent<UITexture>();
            uiTexture.mainTexture = rt;
            if (uiTexture.material != null)
            {
                Color color = uiTexture.material.GetColor("_TintColor");
                uiTexture.material.SetColor("_TintColor", new Color(color.r, color.g, color.b, alpha));
            }
        }

        #endregion

        #region ShowModel

        public void ShowModel(GameObject model)
        {
            // A repeat call with the same model returns here, so its pose is not reset.
            if (this.model == model) return;
            this.model = model;
            prevModel = model;

            // Rotation is cleared first so originModelForward comes from the unrotated pose.
            model.transform.localEulerAngles = Vector3.zero;
            originModelForward = model.transform.forward;

            ensureCamera();
            ensureRenderTexture();

            //Reset layer
            CommonUtils.SetLayer(model, LayerMask.NameToLayer("ModelView"));

            // Every shown model is placed at (0, 100, 0), and the camera position below is
            // computed from there.
            model.transform.position = new Vector3(0, 100, 0);
            // With the default yawAngle of -20, the model turns 20 degrees about its up axis.
            model.transform.localEulerAngles = new Vector3(0, yawAngle, 0);


            updateTextureSize();
            updateCameraTransform();
            //enable to refresh camera
            Camera cam = cameraOb.GetComponent<Camera>();
            //disableCamera
            cam.enabled = false;
            cam.enabled = true;
        }

        private void updateTextureSize()
        {
            UITexture uiTexture = GetComponent<UITexture>();
            uiTexture.width = textureSize;
            uiTexture.height = textureSize;
        }

        private void updateCameraTransform()
        {
            if (cameraOb == null || model == null)
                return;

            // The model needs a child named "Bip01"; its height above the root sets the camera
            // height, e.g. Bip01 1.0 above a root at y 100 puts the camera at y 101.
            float finalPointDepth = model.transform.Find( "Bip01" ).position.y - model.transform.position.y;
            // With distance 4 and a forward of +Z, the camera sits at (0, 100 + depth, 4) and
            // faces -Z toward the model.
            cameraOb.transform.position = model.transform.position + originModelForward * distance + new Vector3(0, finalPointDepth, 0);
            cameraOb.transform.forward = -originModelForward;
        }

        #endregion
    }
}
