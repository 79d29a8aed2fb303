/*
 * Makes a UI image pulse by adding between 0 and 0.1 to every axis of its starting scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class HouseAdsScaler : MonoBehaviour
{
    Image IMG;
    Transform TR;
    bool S;
    Vector3 ls;

    void Start()
    {
        TR = transform;
        IMG = GetComponent<Image>();
        ls = transform.localScale;
    }

    void Update()
    {
        // Time.time/6 ping-pongs between 0 and 0.1, so one full grow-and-shrink cycle takes 1.2
        // seconds.
        TR.localScale = new Vector3(Mathf.PingPong(Time.time / 6f, 0.1f) + ls.x, Mathf.PingPong(Time.time / 6f, 0.1f) + ls.y, Mathf.PingPong(Time.time / 6f, 0.1f) + ls.z);
    }
}
