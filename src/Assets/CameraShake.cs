/*
 * Shakes the camera while the shake timer is above zero by moving it to a random local offset
 * within shakeAmount each frame, pinning z at -10 and running the timer down.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    private float shakeAmount = .7f;
    [SerializeField]
    private float shakeDecrease = 1f;

    [SerializeField]
    private float shake;

    void Update()
    {
        if (shake > 0)
        {
            transform.localPosition = Random.insideUnitSphere * shakeAmount;
            transform.position = new Vector3(transform.position.x, transform.position.y, -10);
            // The timer falls by shakeDecrease per second, so SetShake(0.1f) with the default of 1
            // shakes for about 0.1 seconds.
            shake -= Time.deltaTime * shakeDecrease;
        }
        else
            shake = 0;
    }

    public void SetShake(float _value)
    {
        shake = _value;
    }
}
