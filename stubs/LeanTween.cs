// Stand-in for the LeanTween tweening library: each tween sets its end value at once (position,
// local position, rotation, scale, colour of the object's SpriteRenderer or Image); setDestroyOnComplete
// destroys the object; cancel is harmless. There is no drawing, so nothing in between is seen.
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    readonly GameObject target;
    public LTDescr(GameObject target) { this.target = target; }
    /// <summary>
    /// Easing is ignored here; LeanTween shapes the tween's progress by the named curve.
    /// </summary>
    public LTDescr setEaseInOutBounce() => this;
    public LTDescr setEaseInBounce() => this;
    public LTDescr setEaseOutCubic() => this;
    /// <summary>
    /// The loop count is ignored; LeanTween would repeat the tween.
    /// </summary>
    public LTDescr setLoopCount(int loopCount) => this;
    public LTDescr setDestroyOnComplete(bool doesDestroy)
    {
        // Destroys at once here; LeanTween destroys the object only once the tween completes.
        if (doesDestroy) Object.Destroy(target);
        return this;
    }
}

public static class LeanTween
{
    static LTDescr Done(GameObject target) => new LTDescr(target);

    public static LTDescr move(GameObject target, Vector3 to, float time)
    {
        target.transform.position = to;
        return Done(target);
    }
    public static LTDescr move(GameObject target, Transform to, float time) => move(target, to.position, time);
    public static LTDescr move(RectTransform target, Vector3 to, float time)
    {
        target.anchoredPosition3D = to;
        return Done(target.gameObject);
    }
    public static LTDescr moveLocal(GameObject target, Vector3 to, float time)
    {
        target.transform.localPosition = to;
        return Done(target);
    }
    public static LTDescr moveX(GameObject target, float to, float time)
    {
        Vector3 p = target.transform.position;
        return move(target, new Vector3(to, p.y, p.z), time);
    }
    public static LTDescr moveY(GameObject target, float to, float time)
    {
        Vector3 p = target.transform.position;
        return move(target, new Vector3(p.x, to, p.z), time);
    }
    public static LTDescr rotateZ(GameObject target, float to, float time)
    {
        Vector3 e = target.transform.localEulerAngles;
        target.transform.localEulerAngles = new Vector3(e.x, e.y, to);
        return Done(target);
    }
    public static LTDescr rotate(RectTransform target, float to, float time) => rotateZ(target.gameObject, to, time);
    public static LTDescr scale(GameObject target, Vector3 to, float time)
    {
        target.transform.localScale = to;
        return Done(target);
    }
    public static LTDescr scaleY(GameObject target, float to, float time)
    {
        Vector3 s = target.transform.localScale;
        return scale(target, new Vector3(s.x, to, s.z), time);
    }
    public static LTDescr color(GameObject target, Color to, float time)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        if (sprite != null) sprite.color = to;
        Image image = target.GetComponent<Image>();
        if (image != null) image.color = to;
        return Done(target);
    }
    /// <summary>
    /// A no-op here; LeanTween stops the object's running tweens.
    /// </summary>
    public static void cancel(GameObject target) { }
}
