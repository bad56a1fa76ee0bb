/*
 * Extension methods for Transform that replace one component of the position, rotation or scale,
 * keeping the others as they are, plus helpers to reset a transform, destroy its children and
 * build its hierarchy path. Each setter reads the current vector, swaps in one value and writes
 * the whole vector back, because the vector properties cannot be edited one field at a time.
 */
using UnityEngine;

public static class TransformExt{

	public static void ChangePosX(this Transform trans, float newPos)
	{
		trans.position = new Vector3 (newPos, trans.position.y, trans.position.z);
	}

	public static void ChangePosY(this Transform trans, float newPos)
	{
		trans.position = new Vector3 (trans.position.x,newPos, trans.position.z);
	}

	public static void ChangePosZ(this Transform trans, float newPos)
	{
		trans.position = new Vector3 (trans.position.x, trans.position.y, newPos);
	}

	public static void ChangeLocalPosX(this Transform trans, float newLocalPosX)
	{
		trans.localPosition = new Vector3 (newLocalPosX, trans.localPosition.y,trans.localPosition.z);
	}

	public static void ChangeLocalPosY(this Transform trans, float newLocalPosY)
	{
		trans.localPosition = new Vector3 (trans.localPosition.x,newLocalPosY, trans.localPosition.z);
	}

	public static void ChangeLocalPosZ(this Transform trans, float newLocalPosZ)
	{
		trans.localPosition = new Vector3 (trans.localPosition.x, trans.localPosition.y, newLocalPosZ);
	}

	public static void MoveLocalPosXY(this Transform trans, float _deltaX, float _deltaY)
	{
		trans.localPosition = new Vector3(trans.localPosition.x + _deltaX, trans.localPosition.y + _deltaY,trans.localPosition.z);
	}

	/// <summary>
	/// Only the z of the given vector is used; x and y stay as they are.
	/// </summary>
	public static void ChangePosZ(this Transform trans, Vector3 newPos)
	{
		trans.position = new Vector3(trans.position.x, trans.position.y, newPos.z);
	}

	/// <summary>
	/// Takes x and y from the given vector and keeps the current world z.
	/// </summary>
	public static void ChangePosXY(this Transform trans, Vector3 newPos)
	{
		trans.position = new Vector3(newPos.x, newPos.y, trans.position.z);
	}

	public static void ChangeRotX(this Transform trans, float newRotX)
	{
		// Works in world Euler angles; the other two angles are read back from the current
		// rotation, so they may come back as different but equal angles.
		trans.eulerAngles = new Vector3 (newRotX, trans.eulerAngles.y, trans.eulerAngles.z);
	}

	public static void ChangeRotY(this Transform trans, float newRotY)
	{
		trans.eulerAngles = new Vector3 (trans.eulerAngles.x, newRotY, trans.eulerAngles.z);
	}

	public static void ChangeRotZ(this Transform trans, float newRotZ)
	{
		trans.eulerAngles = new Vector3 (trans.eulerAngles.x, trans.eulerAngles.y,newRotZ);
	}

	/// <summary>
	/// Writes localScale, so it gives the same result as ChangeLocalScaleX.
	/// </summary>
	public static void ChangeScaleX(this Transform trans, float newScaleX)
	{
		trans.localScale = new Vector3 (newScaleX, trans.localScale.y, trans.localScale.z);
	}

	public static void ChangeScaleY(this Transform trans, float newScaleY)
	{
		trans.localScale = new Vector3 (trans.localScale.x, newScaleY, trans.localScale.z);
	}

	public static void ChangeScaleZ(this Transform trans, float newScaleZ)
	{
		trans.localScale = new Vector3 (trans.localScale.x, trans.localScale.y, newScaleZ);
	}

	public static void ChangeLocalScaleX(this Transform trans, float newLocalScaleX)
	{
		trans.localScale = new Vector3 (newLocalScaleX, trans.localScale.y, trans.localScale.z);
	}

	public static void ChangeLocalScaleZ(this Transform trans, float newLocalScaleZ)
	{
		trans.localScale = new Vector3 (trans.localScale.x, trans.localScale.y, newLocalScaleZ);
	}

	public static void ChangeLocalRotationZ(this Transform trans, float newLocalRotationZ)
	{
		// Rebuilds the local rotation from its own Euler angles with only z replaced.
		trans.localRotation = Quaternion.Euler(trans.localRotation.eulerAngles.x, trans.localRotation.eulerAngles.y, newLocalRotationZ);
	}

	public static void Reset(this Transform trans)
	{
		// Back to the parent's origin with no rotation and unit scale, all in local space.
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

	public static void Clear(this Transform trans)
	{
		// The count is read once; Destroy takes effect at the end of the frame, so the children
		// and their indices stay in place while the loop runs.
		int childs = trans.childCount;
		for (var i = 0; i < childs; i++) 
		{
			GameObject.Destroy(trans.GetChild(i).gameObject);
		}
	}

	public static string GetPath(this Transform current)
	{
		// Recurses up to the root, so a child "Panel" under root "Canvas" gives "/Canvas/Panel".
		if (current.parent == null)
			return "/" + current.name;
		return current.parent.GetPath() + "/" + current.name;
	}
}
