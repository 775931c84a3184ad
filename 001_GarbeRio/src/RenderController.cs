/*
 * Holds only settings: a default output size of 8192 by 8192, a camera, a zoomed card view and a
 * list of card ids.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderController : MonoBehaviour
{
    public int resWidth = 8192;
    public int resHeight = 8192;

    public ZoomedCardView zoomView;
    public Camera _camera;

    public List<int> _specificCardIds;

    private bool running;
}
