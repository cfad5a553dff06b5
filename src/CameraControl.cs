/*
 * Drives a camera that is a child of an anchor transform: the scroll wheel sets the wanted
 * distance behind the anchor, and vertical mouse motion pitches the anchor. Each frame
 * CameraClipSphereCast casts a sphere backward from the anchor and pulls the camera in to the
 * first hit, so geometry between the anchor and the camera shortens the distance. Moving out is
 * eased and moving in is immediate. truePosition holds the wanted local position, and
 * transform.localPosition holds the clipped one. LateUpdate saves a screenshot when F12 is
 * pressed.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{

    // Camera control
    // Positional variables
    private float cameraAngle;
    /// <summary>
    /// Scaled vertical mouse delta for the current frame.
    /// </summary>
    private float currentMouseSpeed;
    /// <summary>
    /// Distances are stored as negative local z, so these bounds become -4.5 to -1.5 on
    /// truePosition.z.
    /// </summary>
    public float minCameraDistance = 1.5f;
    public float maxCameraDistance = 4.5f;

    // Bounding distances
    public float cameraClipBoundarySizeMultiplier = 2f;
    public float cameraClipDistanceMultiplier = 1.2f;

    // Private variables
    private Transform cameraAnchor;
    /// <summary>
    /// Wanted local position before clipping; only its z changes, through the scroll wheel.
    /// </summary>
    private Vector3 truePosition;

    void Start()
    {
        cameraAnchor = transform.parent;
        // Read as -180 to 180, so a slightly raised anchor is not taken as a pitch near 360.
        cameraAngle = Mathf.DeltaAngle(0f, cameraAnchor.transform.localEulerAngles.x);
        truePosition = transform.localPosition;
        // Placed at the clipped position straight away, with no easing, on the first frame.
        transform.localPosition = CameraClipSphereCast();
    }

    void Update()
    {
        if (!Convenience.GameIsPaused())
        {

            // Mouse clicks
            if (!Convenience.GetIsGameEnding())
            {
                // A positive scroll value adds to a negative z and moves the camera toward the
                // anchor: -3 plus 0.1 gives -2.9, still clamped to the distance bounds.
                truePosition = new Vector3(
                    truePosition.x,
                    truePosition.y,
                    Mathf.Clamp(truePosition.z + Input.GetAxis("Mouse ScrollWheel"), -maxCameraDistance, -minCameraDistance));

                currentMouseSpeed = Input.GetAxis("Mouse Y");
                // Sensitivity 100 gives a factor of 1, and the height term is 1 at 1080 pixels. At
                // a 720-pixel height that term is 1.5.
                currentMouseSpeed *= Convenience.GetMouseSensitivityMultiplier() * (1080f / Screen.height);

            // Pitch is kept between -30 and 60 degrees; the anchor's yaw and roll are copied
            // unchanged.
            cameraAngle = Mathf.Clamp(cameraAngle - currentMouseSpeed, -30f, 60f);
            cameraAnchor.localEulerAngles = new Vector3(
                cameraAngle,
                cameraAnchor.localEulerAngles.y,
                cameraAnchor.localEulerAngles.z);
            }
            Vector3 newCamPosition = CameraClipSphereCast();
            // A larger z magnitude means the clear distance grew. The camera eases out at ten
            // times the frame time but jumps in at once, so it is not left behind geometry for the
            // frames the easing would take.
            if (Mathf.Abs(newCamPosition.z) > Mathf.Abs(transform.localPosition.z))
                transform.localPosition = Vector3.Lerp(transform.localPosition, newCamPosition, Time.deltaTime * 10);
            else
                transform.localPosition = newCamPosition;
        }
    }

    /// <summary>
    /// Adjust the camera position to match the combined surface area of the near clip plane.  Cast's a sphere from the anchor towards the shifted position, adjusting position along target position to 
    /// the point of intersection.
    /// </summary>
    /// <returns>Adjusted local camera position.</returns>
    public Vector3 CameraClipSphereCast()
    {
        float intersectionPoint = truePosition.z;
        // Distance in world units from the centre of the near clip plane to its bottom-left
        // corner. The cast radius is this times cameraClipBoundarySizeMultiplier.
        float clipSize = Vector3.Distance(Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, Camera.main.nearClipPlane)), Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)));
        // Casts along the camera's backward direction from the anchor, over the full wanted
        // distance.
        Ray clipRay = new Ray(cameraAnchor.position, -transform.forward);
        RaycastHit clipHit;
        if (Physics.SphereCast(clipRay, clipSize * cameraClipBoundarySizeMultiplier, out clipHit, Mathf.Abs(truePosition.z)))
        {
            // The hit distance is negated to match truePosition's negative z; with no hit, the
            // wanted z is kept.
            intersectionPoint = -clipHit.distance;
        }
        return new Vector3(truePosition.x, truePosition.y, intersectionPoint);
    }

    void LateUpdate()
    {
        // F12 for screenShot!
        if (Input.GetKeyDown(KeyCode.F12))
        {
            int i = 1;
            string padding = "0";
            // Finds the first free index for today's date. Names run _01 to _09, and from 10 the
            // padding is dropped, giving _10, _11 and onward.
            while (System.IO.File.Exists(Application.dataPath + "/screenshot_" + Convenience.GetDate() + "_" + padding + i + ".png"))
            {
                i++;
                if (i == 10)
                    padding = string.Empty;
            }
            Debug.Log("Saving screenshot 'screenshot_" + Convenience.GetDate() + "_" + padding + i + ".png'.");
            Application.CaptureScreenshot(Application.dataPath + "/screenshot_" + Convenience.GetDate() + "_" + padding + i + ".png");
        }
    }

    public void SnapToPosition()
    {
        // Places the camera at its clipped position at once, skipping Update's easing.
        transform.localPosition = CameraClipSphereCast();
    }
}
