/*
 * Extension methods that return a copy of a Vector3 with one component changed; Vector3 is a
 * struct, so the caller's value stays the same unless it is reassigned.
 */
using UnityEngine;

public static class Vector3Extensions
{
	
	public static Vector3 changeX(this Vector3 v, float newX)
	{
		v.x = newX;
		return v;
	}
    	
	public static Vector3 changeY(this Vector3 v, float newY)
	{
		v.y = newY;
		return v;
	}
    	
	public static Vector3 changeZ(this Vector3 v, float newZ)
	{
		v.z = newZ;
		return v;
	}
}
