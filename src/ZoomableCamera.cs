/*
 * Controls an orthographic camera's zoom and position through one iTween ValueTo, which carries x,
 * y and orthographic size in a Vector3 and applies them each frame through OnCameraUpdate. Move
 * keeps the current size, while ZoomIn and ZoomOut head for sizes 75 and 300 and record the choice
 * in currentZoom, which a desktop double click toggles. Pinch gestures scale the size from the
 * value saved at pinch start. The first instance to wake becomes the static singleton.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Zoomable camera.
/// </summary>
[Serializable]
[AddComponentMenu("Beltelio/Components/Zoomable Camera")]
public class ZoomableCamera : MonoBehaviour
{
	private static ZoomableCamera instance;
	
	public bool isOn = true;
	
	public bool canDoubleClick = true;
	public float doubleClickDuration = 0.3f;
	public float maxZoom = 4.0f / 3.0f;
	public float minZoom = 1.0f / 3.0f;
	
	public Camera targetCamera;
	
	private Transform cameraTransform;
	
	private float lastClickTime = 0;
	
	
	// === tween time ===
	private static float DEFAULT_TWEEN_TIME = 0.6f;
	
	// === zoom values ===
	private static int ZOOM_IN_CAMERA_SIZE = 75;
	private static int ZOOM_OUT_CAMERA_SIZE = 300;
	
	//zoom const
	private int currentZoom = 0; // 0:zoomOut  1:zoomIn
	
	public static ZoomableCamera GetInstance()
	{
		return instance;
	}
	
	public virtual void Awake()
	{
		// A later instance logs an error and is not registered, but it still resolves its own
		// camera below.
		if (instance)
		{
			Debug.LogError("singleton");
		}
		else
		{
			instance = this;
		}
		
		if (targetCamera == null)
			targetCamera = Camera.main;
		cameraTransform = targetCamera.transform;
	}
	
	public virtual void OnMouseDown()
	{
		if (!isOn)
		{
			return;
		}

		float currentTime = Time.time;
		// lastClickTime moves on every click, so three clicks, each within 0.3 s of the one
		// before, count as two double clicks.
		if (currentTime - lastClickTime < doubleClickDuration)
		{
			OnDowbleClick();
		}
		lastClickTime = currentTime;
	}
	
	private void OnDowbleClick()
	{
		if (isOn)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer
			    || Application.platform == RuntimePlatform.Android)
			{
				// モバイルでは無効
				return;
			}
			
			Vector3 mPosV3 = ToughToMouseConverter.GetWorldMousePosition(); //マウス座標をクリック座標に変更
			
			
			// 初期表示時は Zoomout
			if(currentZoom == 0)
			{
				ZoomIn(mPosV3);
				currentZoom = 1;
			}
			else
			{
				ZoomOut(mPosV3);
				currentZoom = 0;
			}
		}	
	}

	private float _pinch_orthographicSize;
	public virtual void OnPinchStart()
	{
		_pinch_orthographicSize = targetCamera.orthographicSize;
	}

	public virtual void OnPinch(float rate)
	{
		// Example with defaults: a size of 150 at pinch start and a rate of 1.5 give 100, which is
		// applied. A rate of 2.5 gives 60, at or below 100 / maxZoom = 75, so the size is left as
		// it was. The upper bound is 100 / minZoom = 300.
		float size = _pinch_orthographicSize / rate;

		if (! (100 / maxZoom >= size || 100 / minZoom <= size))
			targetCamera.orthographicSize = size;
	}
	
	public virtual void OnCameraUpdate(float n)
	{
		targetCamera.orthographicSize = n;
	}	
	
	public virtual void OnCameraUpdate(Vector3 v)
	{
		targetCamera.orthographicSize = v.z;
		
		// cameraのx,yを更新
		Vector3 xMoved = targetCamera.transform.position;
		xMoved.x = v.x;
		targetCamera.transform.position = xMoved;
		
		Vector3 yMoved = targetCamera.transform.position;
		yMoved.y = v.y;
		targetCamera.transform.position = yMoved;
	}
	
    private void Zoom(Vector3 pos, float time)
    {
		float x = targetCamera.transform.position.x;
		Vector3 position = targetCamera.transform.position;
		// The z component of from and to is orthographic size, not depth, matching how
		// OnCameraUpdate(Vector3) reads it.
		var from = new Vector3(x, position.y, targetCamera.orthographicSize);
		iTween.ValueTo(this.gameObject
			,iTween.Hash(
			    "from", from
		 		,"to", pos
				,"time", time
				,"easetype","easeInOutCubic"
				,"onupdate", "OnCameraUpdate"
		        ,"onupdatetarget", this.gameObject
			)
		);
    }
	
	// 指定座標へ移動
	public virtual void Move(Vector2 pos, float time)
	{
		Zoom(new Vector3(pos.x, pos.y, targetCamera.orthographicSize), time);
	}
	
	public virtual void Move(Vector2 pos)
	{
		Move(pos, DEFAULT_TWEEN_TIME);
	}
	
	// 指定座標へZOOOM IN
	public virtual void ZoomIn(Vector2 pos, float time)
	{
		currentZoom = 1;
		Zoom(new Vector3(pos.x, pos.y, ZOOM_IN_CAMERA_SIZE), time);
	}
	public virtual void ZoomIn(Vector2 pos)
	{
		ZoomIn(pos, DEFAULT_TWEEN_TIME);
	}
	
	// 現在地へZOOOM IN
	public virtual void ZoomIn()
	{
		ZoomIn(targetCamera.transform.position);
	}
	
	// Weekの場合、iTweenが起動中であればZoomを無視
	public virtual void ZoomIn(bool week)
	{
		// With week set, any tween already running on this GameObject, such as a zoom or a move,
		// makes the call do nothing.
		if (week && iTween.Count(this.gameObject) > 0)
			return;
		
		ZoomIn();
	}
	
	// 指定座標へZOOOM OUT
	public virtual void ZoomOut(Vector2 pos, float time)
	{
		currentZoom = 0;
		Zoom(new Vector3(pos.x, pos.y, ZOOM_OUT_CAMERA_SIZE), time);
	}
	
	public virtual void ZoomOut(Vector2 pos)
	{
		ZoomOut(pos, DEFAULT_TWEEN_TIME);
	}

	// 現在地へZOOOM OUT
	public virtual void ZoomOut()
	{
		ZoomOut(targetCamera.transform.position);
	}
			
	// Weekの場合、iTweenが起動中であればZoomを無視
	public virtual void ZoomOut(bool week)
	{
		if (week && iTween.Count(this.gameObject) > 0)
			return;
		
		ZoomOut();
	}
	
	public virtual void SetZoom(float zoom)
	{
		// Sets the size at once, without a tween, and leaves currentZoom unchanged.
		OnCameraUpdate(zoom);
	}
	
	public virtual void Main()
	{
	}
}
