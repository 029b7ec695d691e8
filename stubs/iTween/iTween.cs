// Replacement for the iTween tweening library, written from Monkey Mania's calls: a MonoBehaviour added to the
// tweened object that moves, rotates or runs a value over scaled time, ends exactly on its target, then sends oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo, easeInOutExpo, easeInOutCubic, easeInOutQuint, easeInBack, easeInOutBack, easeOutElastic }

	delegate void Apply(float eased, bool last);

	Hashtable args;
	Apply apply;
	Action begin;
	float elapsed;
	bool running;
	bool finished;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for(int i = 0; i + 1 < args.Length; i += 2)
		{
			table[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 from = Vector3.zero;
		Vector3 to = (Vector3)args["position"];
		Launch(target, args, delegate { from = target.transform.position; }, delegate(float e, bool last)
		{
			target.transform.position = last ? to : Vector3.Lerp(from, to, e);
		});
	}

	/// <summary>
	/// Moves in world space, unlike iTween, whose MoveBy defaults to the object's own space, so a
	/// rotated object moves differently.
	/// </summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Vector3 from = Vector3.zero;
		Vector3 amount = (Vector3)args["amount"];
		Launch(target, args, delegate { from = target.transform.position; }, delegate(float e, bool last)
		{
			target.transform.position = last ? from + amount : from + amount * e;
		});
	}

	public static void MoveAdd(GameObject target, Vector3 amount, float time)
	{
		MoveBy(target, Hash("amount", amount, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Vector3 from = Vector3.zero;
		object rotation = args["rotation"];
		Launch(target, args, delegate { from = target.transform.eulerAngles; }, delegate(float e, bool last)
		{
			Vector3 to = rotation is Transform ? ((Transform)rotation).eulerAngles : (Vector3)rotation;
			target.transform.eulerAngles = new Vector3(Turn(from.x, to.x, e), Turn(from.y, to.y, e), Turn(from.z, to.z, e));
		});
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		object from = args["from"];
		object to = args["to"];
		string onupdate = (string)args["onupdate"];
		Launch(target, args, null, delegate(float e, bool last)
		{
			object value;
			if(from is Vector2)
			{
				Vector2 a = (Vector2)from, b = (Vector2)to;
				value = last ? b : new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
			}
			else
			{
				float a = Convert.ToSingle(from), b = Convert.ToSingle(to);
				float v = last ? b : a + (b - a) * e;
				value = from is int ? (object)(int)Math.Round(v) : v;
			}
			if(onupdate != null)
			{
				target.SendMessage(onupdate, value);
			}
		});
	}

	/// <summary>
	/// Each call adds its own component with no conflict check, so two tweens of one kind on an
	/// object both run, unlike iTween, which stops the earlier one.
	/// </summary>
	static void Launch(GameObject target, Hashtable args, Action begin, Apply apply)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.begin = begin;
		tween.apply = apply;
	}

	static float Turn(float from, float to, float t)
	{
		float d = ((to - from) % 360 + 540) % 360 - 180;
		return from + d * t;
	}

	float Number(string key, float value)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : value;
	}

	void Update()
	{
		if(finished)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float delay = Number("delay", 0);
		if(elapsed < delay)
		{
			return;
		}
		if(!running)
		{
			running = true;
			if(begin != null)
			{
				begin();
			}
		}
		float time = Number("time", 1);
		float t = time <= 0 ? 1 : Math.Min(1, (elapsed - delay) / time);
		bool last = t >= 1;
		if(last)
		{
			finished = true;
			Destroy(this);
		}
		apply(Ease(t), last);
		if(last && args.ContainsKey("oncomplete"))
		{
			GameObject receiver = args["oncompletetarget"] as GameObject ?? gameObject;
			receiver.SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
		}
	}

	float Ease(float t)
	{
		object kind = args["easetype"];
		EaseType ease = kind is EaseType ? (EaseType)kind : kind is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)kind, true) : EaseType.easeOutExpo;
		const double c1 = 1.70158, c2 = c1 * 1.525;
		double x = t;
		switch(ease)
		{
			case EaseType.easeOutExpo:
				return t >= 1 ? 1 : (float)(1 - Math.Pow(2, -10 * x));
			case EaseType.easeInOutExpo:
				return t <= 0 ? 0 : t >= 1 ? 1 : (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
			case EaseType.easeInOutCubic:
				return (float)(x < 0.5 ? 4 * x * x * x : 1 - Math.Pow(-2 * x + 2, 3) / 2);
			case EaseType.easeInOutQuint:
				return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 - Math.Pow(-2 * x + 2, 5) / 2);
			case EaseType.easeInBack:
				return (float)((c1 + 1) * x * x * x - c1 * x * x);
			case EaseType.easeInOutBack:
				return (float)(x < 0.5 ? Math.Pow(2 * x, 2) * ((c2 + 1) * 2 * x - c2) / 2 : (Math.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2);
			case EaseType.easeOutElastic:
				return t <= 0 ? 0 : t >= 1 ? 1 : (float)(Math.Pow(2, -10 * x) * Math.Sin((x * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
		}
		return t;
	}
}
