// Stand-in for iTween, which no registry serves: a small working replacement that runs on the engine's
// frames, with only the members that the project's scripts call. Every tween is linear.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear }

	Hashtable args;
	string kind;
	float elapsed;
	Vector3 origin;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// Hands each value from "from" to "to" to the method that "onupdate" names on the target's scripts.
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move"); }

	// Shakes the target within "amount", then puts it back.
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake"); }

	static void Launch(GameObject target, Hashtable args, string kind) {
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.kind = kind;
		tween.origin = target.transform.position;
	}

	float Arg(string key) {
		return args.Contains(key) ? System.Convert.ToSingle(args[key]) : 0f;
	}

	void Update() {
		float time = Arg("time");
		elapsed = System.Math.Min(elapsed + Time.deltaTime, time);
		float done = time > 0f ? elapsed / time : 1f;

		if (kind == "value") {
			gameObject.SendMessage((string)args["onupdate"], Arg("from") + (Arg("to") - Arg("from")) * done);
		}
		if (kind == "move") {
			transform.position = origin + new Vector3(Arg("x"), Arg("y"), Arg("z")) * done;
		}
		if (kind == "shake") {
			Vector3 amount = (Vector3)args["amount"];
			Vector3 shake = new Vector3(amount.x * Random.Range(-100, 101), amount.y * Random.Range(-100, 101), amount.z * Random.Range(-100, 101)) * 0.01f;
			transform.position = done < 1f ? origin + shake : origin;
		}
		if (done >= 1f) Destroy(this);
	}
}
