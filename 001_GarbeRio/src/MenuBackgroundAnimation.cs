/*
 * Scatters randomly sized rectangles cloned from a resource prefab around this object and swings
 * each around its own pivot point while animation is on. CreateItems builds the clones, and
 * InstantiateRandomScale gives each a random size, position, start angle and turn speed before
 * SetRotationPoint picks its first pivot. Update picks a fresh pivot for every rectangle each
 * frame, then turns each one about the Z axis around it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuBackgroundAnimation : MonoBehaviour {
	
	private float parentX;
	private float parentY;
	private float parentZ;

	/// <summary>
	/// Rectangles created so far; entries may turn null once destroyed, so both loops skip nulls.
	/// </summary>
	private List<GameObject> listRectangles;
	private bool _animate = true;
	public bool Animate
	{
		get { return _animate; }
		// Turning animation back on picks new pivots, so rectangles don't resume around stale
		// points.
		set 
		{
			_animate = value;
			if(_animate)
			{
				UpdateRotationPoint();
			}
		}
	}
	 
	public float objectSizeMin = 25;
	public float objectSizeMax = 40;
	
	public float zValueMin = 4f;
	public float zValueMax = 4.9f;
	
	public float rotationSpeedMin = -6f;
	public float rotationSpeedMax = 6f;
	
	public float positionXMin = -15f;
	public float positionXMax = 15f;
	public float positionYMin = -30f;
	public float positionYMax = 30f;
	
	public float startAngleMin = -70f;
	public float startAngleMax = 70f;
	
	public int itemAmount = 30;
	
	void Start () {
		
		CreateItems(itemAmount);
		
	}
	
	void Update () {
		
		if(Animate)
		{	
			UpdateRotationPoint();
			for(int i=0;i<listRectangles.Count;i++)
			{	
				if(listRectangles[i]!=null)
				listRectangles[i].transform.RotateAround(listRectangles[i].GetComponent<BackgroundRectangle>().rotationPoint,Vector3.forward,listRectangles[i].GetComponent<BackgroundRectangle>().rotationSpeed*Time.deltaTime);
			}
		}
	}
	
	public void CreateItems(int amount)
	{
		// The list is created on first use, so calling CreateItems again adds to the existing
		// rectangles.
		if(listRectangles==null)
			listRectangles = new List<GameObject>();
		for(int i=0;i<amount;i++)
		{
			GameObject newInstance = InstantiateRandomScale(objectSizeMin,objectSizeMax);
			// Parenting happens after positioning; setting parent this way keeps the world
			// position already chosen.
			newInstance.transform.parent = this.transform;
			newInstance.GetComponent<BackgroundRectangle>().animateFade = true;
			
			listRectangles.Add(newInstance);
		}
	}
	
	public void UpdateRotationPoint()
	{
		if(listRectangles!=null)
		{
			for(int i=0;i<listRectangles.Count;i++)
			{
				if(listRectangles[i]!=null)
				SetRotationPoint(listRectangles[i]);
			}
		}
	}
	
	GameObject InstantiateRandomScale(float minScale,float maxScale)
	{
		GameObject cloneObject = 
		(GameObject)Instantiate(Resources.Load("Support/BackgroundAnimationRectangle"));
		
		// Read at each clone, so rectangles made after this object moves are placed around its new
		// position.
		parentX = this.transform.position.x;
		parentY = this.transform.position.y;
		parentZ = this.transform.position.z;

		cloneObject.transform.GetComponent<PackedSprite>().SetSize(Random.Range(minScale,maxScale),Random.Range(minScale,maxScale));
		cloneObject.transform.position  = GetRandomPosition(parentX+positionXMin, parentX+positionXMax,parentY+positionYMin,parentY+positionYMax,parentZ+zValueMin,parentZ+zValueMax);

		cloneObject.GetComponent<BackgroundRectangle>().rotationSpeed = Random.Range(rotationSpeedMin,rotationSpeedMax);
		cloneObject.transform.Rotate(Vector3.forward*Random.Range(startAngleMin,startAngleMax),Space.Self);
		
		SetRotationPoint(cloneObject);
		
		return cloneObject;
	}
	
	Vector3 GetRandomPosition(float minRangeX, float maxRangeX,float minRangeY,float maxRangeY,float zLayerMin,float zLayerMax)
	{
		return new Vector3(Random.Range(minRangeX,maxRangeX), Random.Range(minRangeY,maxRangeY), Random.Range(zLayerMin,zLayerMax));
	}
	
	void SetRotationPoint(GameObject cloneObject)
	{
		// The pivot lies within one local scale of the clone on each axis, shifted by the camera's
		// position, e.g. clone x 2, scale 1, camera x 0 gives x in [1, 3]; y also adds the camera
		// adjustment.
		double cameraOffsetAdjust=Camera.main.GetComponent<iPadCameraAdjust>().PositionAdjustment();
		
		cloneObject.GetComponent<BackgroundRectangle>().rotationPoint
			= new Vector3(Random.Range(cloneObject.transform.position.x - cloneObject.transform.localScale.x + Camera.mainCamera.transform.position.x, 
			 	cloneObject.transform.position.x + cloneObject.transform.localScale.x + Camera.mainCamera.transform.position.x),
				Random.Range(cloneObject.transform.localPosition.y - cloneObject.transform.localScale.y + Camera.mainCamera.transform.position.y + (float)cameraOffsetAdjust, 
					cloneObject.transform.localPosition.y + cloneObject.transform.localScale.y + Camera.mainCamera.transform.position.y+ (float)cameraOffsetAdjust)
				,0f);
	}
}
