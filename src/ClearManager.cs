using UnityEngine;

/// <summary>
/// The clear screen. It sits on its own object, which is hidden until the stage is cleared.
/// </summary>
public class ClearManager : MonoBehaviour
{

    //クリア画面を表示
    public void Active()
    {
        gameObject.SetActive(true);
    }
}
