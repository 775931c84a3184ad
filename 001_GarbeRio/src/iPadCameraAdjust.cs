/*
 * Fits an orthographic camera to the device screen. When a screen is taller than the 960:640 base,
 * Start grows the orthographic size in proportion to the height-to-width ratio. It may raise the
 * size further to a pixel-perfect value and lowers the camera by the growth. On the iPhone
 * platform it also flags two specific resolutions. ResetCamera restores the original position and
 * a size of 20; Readjust reruns Start, which shifts from wherever the camera currently is.
 */
using UnityEngine;

public class iPadCameraAdjust : MonoBehaviour
{
    private const double DEFAULT_HEIGHT = 960.0;

    private const double DEFAULT_WIDTH = 640.0;

    /// <summary>
    /// This is height over width, 1.5, matching the ratio computed in Start.
    /// </summary>
    public const double DEFAULT_AR = 960.0 / 640.0;

    /// <summary>
    /// ResetCamera restores this same value as a literal.
    /// </summary>
    private const double DEFAULT_ORTO_SIZE = 20.0;

    private Vector3 origPos;

    private double sizeDiff;

    private bool ipad3 = false;

    private bool iphone5 = false;
    
    private void Awake()
    {
        origPos = transform.position;
        Application.targetFrameRate = 60;
    }

    public void ResetCamera()
    {
        transform.position = origPos;
        camera.orthographicSize = 20.0f;
    }
        
    public void Readjust()
    {
        Start();
    }

     public void Start()
     {        
        Camera c = camera;
                
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The flags are set only on the iPhone platform, and only for these exact pixel sizes.
            if (c.pixelHeight == 2048 && c.pixelWidth == 1536)
            {
                ipad3 = true;   
            }
            else if (Screen.width == 640 && Screen.height == 1136) 
            {
                // iphone5
                iphone5 = true;
            }
        }        
        
        // screen ratio
        double ratio = (double)c.pixelHeight / (double)c.pixelWidth;

        double newOrthoSize = DEFAULT_ORTO_SIZE;
        sizeDiff = 0;
        
        // if the screen is taller than our base aspect ratio
        if (ratio > DEFAULT_AR)
        {
            // adjust orthographicSize so that it can show larger x axis range
            newOrthoSize = (DEFAULT_ORTO_SIZE / 1.5) * ratio;
            // For 640×1136 the ratio is 1.775, the size becomes 20/1.5×1.775 ≈ 23.67 and sizeDiff
            // ≈ 3.67.
            sizeDiff = newOrthoSize - DEFAULT_ORTO_SIZE;            
        }  
        
        // A size of height/48 gives 24 screen pixels per world unit; a 2048-pixel-high screen
        // gives about 42.67.
        double pixelPefectSize = (1.0 / 48.0) * c.pixelHeight;
        
        if(pixelPefectSize > newOrthoSize && MainSupport.CameraPixelPerfect)
        {
            newOrthoSize = pixelPefectSize;
            sizeDiff = newOrthoSize - DEFAULT_ORTO_SIZE;            
        }
        
        // The camera only ever grows, so screens at or below the base ratio keep their current
        // size.
        if (sizeDiff > 0)
        {
            c.orthographicSize = (float)newOrthoSize;
            // Moving down by the growth keeps the top edge where it was.
            c.transform.position +=  new Vector3(0, (float)-sizeDiff);            
        }                
    }

    public float PositionAdjustment()
    {
        return (float)sizeDiff;   
    }
    
    public static bool IsLargerThanPixelPerfect()
    {
        // This uses whichever Camera is found first, which may not be the one carrying this
        // component.
        Camera c = FindObjectOfType(typeof(Camera)) as Camera;
        // Both dimensions must be strictly larger, so 960×640 itself returns false.
        return c.pixelHeight > DEFAULT_HEIGHT  && c.pixelWidth > DEFAULT_WIDTH;
    }
    
    public bool IsIpad3
    {
        get{ return ipad3;}
    }

    public bool IsIphone5
    {
        get{ return iphone5;}
    }
}
