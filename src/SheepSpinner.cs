using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Cool little rotation for the sheep image on the menu.
/// </summary>
public class SheepSpinner : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Sequence seq = DOTween.Sequence();

        // SetRelative adds 360° to the current rotation on each loop instead of returning to an
        // absolute angle.
        seq.Append(transform.DORotate(new Vector3(0, 0, 360), 1.5f, RotateMode.FastBeyond360).SetRelative());
        seq.AppendInterval(0.5f);
        // -1 loops forever: one full spin, then a 0.5 s pause.
        seq.SetLoops(-1);
    }

}
