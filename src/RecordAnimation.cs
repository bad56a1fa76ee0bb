/*
 * Records the local position and rotation of one object into an animation clip and plays the clip
 * back, driven by three on-screen buttons. StartRecord makes fresh curves and sets flags; the next
 * FixedUpdate resets the clock and stops any playback, and every later physics step adds one key
 * per curve. StopRecord writes the seven curves into the clip, which PlayAnim then adds to the
 * object's Animation component and plays. Both record methods do nothing unless the write toggle
 * is on.
 */
using UnityEngine; 

public class RecordAnimation : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so when several instances exist the last one awakened is the one returned.
    /// </summary>
    private static RecordAnimation instance;
	
    public GameObject _animObj;
    private Transform _trAnimObj;
	
    public AnimationClip clip; 
    /// <summary>
    /// One curve per stored component: three for local position and four for the raw local rotation
    /// quaternion, so playback rebuilds the rotation from x, y, z and w.
    /// </summary>
    AnimationCurve posXCurve;    
    AnimationCurve posYCurve;    
    AnimationCurve posZCurve;	
    AnimationCurve rotXCurve;  
    AnimationCurve rotYCurve;  
    AnimationCurve rotZCurve;  
    AnimationCurve rotWCurve; 
    float nowTime;
    /// <summary>
    /// Set by StartRecord and cleared by the next FixedUpdate, so the time reset and playback stop
    /// happen on the physics step.
    /// </summary>
    bool recStart = false;
    bool isRecording = false;
    bool isPlaying = false;
    bool isCanWrite = false;

    public static RecordAnimation Instance
    {
        get { return instance; }
    }
    
    void Awake()
    {
         instance = this;
    }
 
    void Start()
    {
			if (clip != null &&_animObj != null)
			{
			// Registers the clip under its own name; PlayAnim registers it again before playing.
			_animObj.GetComponent<Animation>().AddClip(clip, clip.name);
			}	
    		if (_animObj != null)
			{
			_trAnimObj = _animObj.transform;
			}
    }
	
    void OnGUI()
    {
        if (GUI.Button(new Rect(Screen.width / 2 - 95, 50, 95, 20), isRecording ? "Stop" : "Recording"))
        {
            if (isRecording)
				{
					StopRecord();
				}
            else
				{
					StartRecord();
				}
        }
        if (GUI.Button(new Rect(Screen.width / 2 + 5, 50, 95, 20), isPlaying ? "Stop" : "Play"))
        {
            if (isPlaying)
            {
                if (_animObj.GetComponent<Animation>() != null)
				{
				_animObj.GetComponent<Animation>().Stop();
				}
                isPlaying = false;
            }
            else
				{
					PlayAnim();
				}
        }
        // Toggles whether recording may start or stop; turning it on while playing stops the
        // playback first.
        if (GUI.Button(new Rect(Screen.width / 2 + 105, 50, 95, 20), isCanWrite ? "Can write" : "No write"))
        {
            isCanWrite = !isCanWrite;
            if (isCanWrite && isPlaying)
            {
                _animObj.GetComponent<Animation>().Stop();
                isPlaying = false;
            }
        }
    }

    void FixedUpdate()
    {
        if (recStart)
        {
            // Starts sample times at zero so the first key of each curve sits at the start of the
            // clip.
            nowTime = 0.0f;
            recStart = false;
            _trAnimObj = _animObj.transform;
            if (isPlaying)
            {
                if (_animObj.GetComponent<Animation>() != null)
				{
				_animObj.GetComponent<Animation>().Stop();
				}
                isPlaying = false;
            }
        }
        if (isRecording)
        {
            posXCurve.AddKey(nowTime, _trAnimObj.localPosition.x);
            posYCurve.AddKey(nowTime, _trAnimObj.localPosition.y);
            posZCurve.AddKey(nowTime, _trAnimObj.localPosition.z);
            rotXCurve.AddKey(nowTime, _trAnimObj.localRotation.x);
            rotYCurve.AddKey(nowTime, _trAnimObj.localRotation.y);
            rotZCurve.AddKey(nowTime, _trAnimObj.localRotation.z);
            rotWCurve.AddKey(nowTime, _trAnimObj.localRotation.w);
            // Time advances by the fixed step, so with a step of 0.02 seconds the keys fall at 0,
            // 0.02, 0.04 and onward.
            nowTime += Time.fixedDeltaTime;
        }
    }

    public void StartRecord()
    {
        if (!isCanWrite) return;
        // New curves drop any keys from an earlier take before sampling begins.
        posXCurve = new AnimationCurve();
        posYCurve = new AnimationCurve();
        posZCurve = new AnimationCurve();
        rotXCurve = new AnimationCurve();
        rotYCurve = new AnimationCurve();
        rotZCurve = new AnimationCurve();
        rotWCurve = new AnimationCurve();
        recStart = true;
        isRecording = true;
    }

    public void StopRecord()
    {
        if (!isCanWrite) return;
        isRecording = false;
        // The empty path targets the Transform of the object that plays the clip, not one of its
        // children.
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", posXCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", posYCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", posZCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localRotation.x", rotXCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localRotation.y", rotYCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localRotation.z", rotZCurve);
        clip.SetCurve(string.Empty, typeof(Transform), "localRotation.w", rotWCurve);
    }

    void PlayAnim()
    {
		if (clip != null && _animObj != null)
		{
        _animObj.GetComponent<Animation>().AddClip(clip, clip.name); 
        // Blends into the clip over 0.1 seconds rather than cutting to it.
        _animObj.GetComponent<Animation>().CrossFade(clip.name, 0.1f);
        isPlaying = true;
		}
    }
}
