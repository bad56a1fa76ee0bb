/*
 * A tween that turns its object one full circle about a chosen axis, driven by the tweener's
 * progress factor. OnUpdate fills in a 360 degree target for the axis when the target is zero,
 * then sets the local rotation to the scaled difference between start and target.
 */
using UnityEngine;

[AddComponentMenu("Rotation360")]
public class TweenRotation360 : UITweener
{
	public enum Axis
	{
		X,
		Y,
		Z
	}
	Vector3 from = new Vector3(0, 0, 0);
	Vector3 to;

	public bool isReversed;

	public Axis axis = Axis.Z;
	
	Transform mTrans;
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	
	public Quaternion rotation
	{
		get
		{
			return cachedTransform.localRotation;
		}
		set
		{
			cachedTransform.localRotation = value;
		}
	}

	void checkIfInitNeeded()
	{
		// A zero target means it has not been set yet. Begin clears it, so the axis it is given is used.
		if (Mathf.Approximately(to.x, 0f) && Mathf.Approximately(to.y, 0f) && Mathf.Approximately(to.z, 0f))
		{
			if (axis == Axis.X)
				to = new Vector3(360f, 0f, 0f);
			else if (axis == Axis.Y)
				to = new Vector3(0f, 360, 0f);
			else if (axis == Axis.Z)
				to = new Vector3(0f, 0f, 360);
		}
	}
	
	protected override void OnUpdate(float factor, bool isFinished)
	{
		checkIfInitNeeded();
		// Since from is zero, a factor of 0.25 on the Z axis gives -90 degrees, or +90 when
		// reversed.
		cachedTransform.localRotation = Quaternion.Euler((isReversed ? to - from : from - to) * factor);
	}
	
	static public TweenRotation360 Begin (GameObject go, float duration, Axis axis)
	{
		TweenRotation360 comp = UITweener.Begin<TweenRotation360>(go, duration);
		comp.axis = axis;
		comp.to = Vector3.zero;
		// A zero or negative duration jumps straight to the end and disables the tween.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
