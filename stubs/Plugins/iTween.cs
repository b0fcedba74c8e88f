// Stand-in for the iTween plugin: only the members the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutSine, easeInOutSine, easeInCubic, easeOutCubic, easeOutQuart, easeInExpo, easeOutExpo, easeInBack, easeOutBack, easeOutElastic, easeOutBounce }

	static List<iTween> tweens = new List<iTween>();

	int iKind;
	Hashtable hArgs;
	Vector3[] vPoints;
	Vector3 vFrom, vTo;
	float fDelay, fTime, fElapsed;
	bool bLocal, bStarted, bPaused, bDone;
	EaseType eEase = EaseType.easeOutExpo;

	public static void Init(GameObject target)
	{
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, 0, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, 1, args);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, 1, Hash("scale", scale, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, 2, args);
	}

	/// <summary>
	/// There is no Resume here, unlike iTween, so a paused tween stays paused until stopped.
	/// </summary>
	public static void Pause(GameObject target)
	{
		foreach (iTween tween in Of(target))
			tween.bPaused = true;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in Of(target))
			tween.End();
	}

	static List<iTween> Of(GameObject target)
	{
		tweens.RemoveAll(t => t == null || t.bDone);
		return tweens.FindAll(t => t.gameObject == target);
	}

	static void Launch(GameObject target, int kind, Hashtable args)
	{
		foreach (iTween old in Of(target))
			if (old.iKind == kind)
				old.End();
		iTween tween = target.AddComponent<iTween>();
		tween.iKind = kind;
		tween.hArgs = args;
		// Only delay, time, islocal and easetype are read; keys that iTween honours, such as
		// speed, looptype or onstart, are ignored.
		tween.fDelay = Float(args, "delay", 0f);
		tween.fTime = Float(args, "time", 1f);
		tween.bLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
		if (args.ContainsKey("easetype"))
			tween.eEase = (EaseType) args["easetype"];
		tweens.Add(tween);
		if (tween.fDelay <= 0f)
			tween.Begin();
	}

	static float Float(Hashtable args, string key, float value)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : value;
	}

	void Begin()
	{
		bStarted = true;
		if (iKind == 0)
		{
			Vector3[] path = hArgs["path"] as Vector3[];
			// Takes position only as a Vector3 and follows a path along straight segments, where
			// iTween also accepts a Transform and curves through path points.
			if (path == null)
				path = new Vector3[] { (Vector3) hArgs["position"] };
			vPoints = new Vector3[path.Length + 1];
			vPoints[0] = bLocal ? transform.localPosition : transform.position;
			path.CopyTo(vPoints, 1);
		}
		else if (iKind == 1)
		{
			vFrom = transform.localScale;
			vTo = (Vector3) hArgs["scale"];
		}
		else
		{
			vFrom = transform.eulerAngles;
			// Reads only the x, y and z keys and always turns world angles, while iTween also
			// takes a rotation key and honours islocal.
			vTo = new Vector3(Float(hArgs, "x", vFrom.x), Float(hArgs, "y", vFrom.y), Float(hArgs, "z", vFrom.z));
		}
	}

	void Update()
	{
		if (bPaused || bDone)
			return;
		float dt = Time.deltaTime;
		if (!bStarted)
		{
			fDelay -= dt;
			if (fDelay > 0f)
				return;
			Begin();
			dt = -fDelay;
		}
		fElapsed += dt;
		if (fElapsed < fTime)
			Apply(Ease(eEase, fElapsed / fTime));
		else
			Complete();
	}

	void Apply(float p)
	{
		if (iKind == 0)
			SetPosition(PathPoint(p));
		else if (iKind == 1)
			transform.localScale = vFrom + (vTo - vFrom) * p;
		else
			transform.eulerAngles = new Vector3(Angle(vFrom.x, vTo.x, p), Angle(vFrom.y, vTo.y, p), Angle(vFrom.z, vTo.z, p));
	}

	void SetPosition(Vector3 position)
	{
		if (bLocal)
			transform.localPosition = position;
		else
			transform.position = position;
	}

	Vector3 PathPoint(float p)
	{
		float total = 0f;
		for (int i = 1; i < vPoints.Length; i++)
			total += Vector3.Distance(vPoints[i - 1], vPoints[i]);
		float d = p * total;
		for (int i = 1; i < vPoints.Length; i++)
		{
			float length = Vector3.Distance(vPoints[i - 1], vPoints[i]);
			if (d <= length || i == vPoints.Length - 1)
				return vPoints[i - 1] + (vPoints[i] - vPoints[i - 1]) * (length > 0f ? d / length : 1f);
			d -= length;
		}
		return vPoints[0];
	}

	static float Angle(float from, float to, float p)
	{
		return from + (((to - from) % 360f + 540f) % 360f - 180f) * p;
	}

	void Complete()
	{
		if (iKind == 0)
			SetPosition(vPoints[vPoints.Length - 1]);
		else if (iKind == 1)
			transform.localScale = vTo;
		else
			transform.eulerAngles = vTo;
		string method = hArgs["oncomplete"] as string;
		GameObject receiver = Has("oncompletetarget") ? hArgs["oncompletetarget"] as GameObject : gameObject;
		End();
		if (method == null || receiver == null)
			return;
		if (Has("oncompleteparams"))
			receiver.SendMessage(method, hArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		else
			receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	bool Has(string key)
	{
		return hArgs.ContainsKey(key);
	}

	void End()
	{
		bDone = true;
		tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		tweens.Remove(this);
	}

	static float Ease(EaseType ease, float t)
	{
		const float s = 1.70158f;
		float u = 1f - t;
		switch (ease)
		{
			case EaseType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
			case EaseType.easeInOutSine: return (1f - MathF.Cos(t * MathF.PI)) / 2f;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - u * u * u;
			case EaseType.easeOutQuart: return 1f - u * u * u * u;
			case EaseType.easeInExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return 1f - MathF.Pow(2f, -10f * t);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: return 1f + u * u * (s - (s + 1f) * u);
			case EaseType.easeOutElastic: return t <= 0f ? 0f : 1f + MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f)
					return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
				if (t < 2.5f / 2.75f)
					return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
				return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
		return t;
	}
}
