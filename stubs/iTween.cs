// Stand-in for the iTween tweening library: ValueTo only, linear, ticking on the engine's frames.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Hashtable args;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>
    /// After "delay", sends the target's "onupdate" the value going from "from" to "to" over "time",
    /// frame by frame, then "oncomplete" once.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float delay = args["delay"] is float d ? d : 0f;
        if (elapsed < delay)
        {
            return;
        }
        float from = (float)args["from"];
        float to = (float)args["to"];
        float rate = System.Math.Min(1f, (elapsed - delay) / (float)args["time"]);
        if (args["onupdate"] is string onUpdate)
        {
            gameObject.SendMessage(onUpdate, from + (to - from) * rate);
        }
        if (rate >= 1f)
        {
            if (args["oncomplete"] is string onComplete)
            {
                gameObject.SendMessage(onComplete);
            }
            Destroy(this);
        }
    }
}
