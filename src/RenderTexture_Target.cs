/*
 * Runs once at start and then deactivates itself. It publishes a render texture and the attached
 * camera's size, height offset and far clip as shader globals. When Followtarget is set, the
 * object first moves to the target's x and z, keeping its own height, so _Position follows the
 * target horizontally.
 */
using UnityEngine;

public class RenderTexture_Target : MonoBehaviour
{

    [SerializeField] private RenderTexture rt;
    [SerializeField] private Transform Followtarget;
    [SerializeField] private bool StaticRenderTex;
    public float offY, farrclip;
    

    private void Start()
    {
        UpdateRenderTexture();
        gameObject.SetActive(false);
    }
    void UpdateRenderTexture()
    {
        // The camera height minus its far clip distance: a camera at y 100 with a far clip of 150
        // gives -50.
        offY = GetComponent<Camera>().transform.position.y - GetComponent<Camera>().farClipPlane;
        farrclip = GetComponent<Camera>().farClipPlane;
        cam = GetComponent<Camera>().gameObject;
        Shader.SetGlobalTexture("_GlobalEffectRT", rt);
        Shader.SetGlobalFloat("_OrthographicCamSize", GetComponent<Camera>().orthographicSize);
        Shader.SetGlobalFloat("TB_OFFSET_Y", offY);
        Shader.SetGlobalFloat("TB_FARCLIP", farrclip);
        timee += Time.deltaTime;
        if (Followtarget == null)
        {
            Shader.SetGlobalVector("_Position", this.transform.position);
        }
        else {
            this.transform.position = new Vector3(Followtarget.transform.position.x, transform.position.y, Followtarget.transform.position.z);
            Shader.SetGlobalVector("_Position", this.transform.position);
        }
        // Deactivates only when StaticRenderTex is set and more than one second of play time has
        // passed.
        if(Time.time > 1 && StaticRenderTex)
        {
            gameObject.SetActive(false);
        }

    }
    float timee;
    private bool EnableCam;
    private GameObject cam;
}
