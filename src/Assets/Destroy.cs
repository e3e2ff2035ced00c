/*
 * Counts time down each frame and removes its own GameObject when it reaches zero.
 */
using UnityEngine;

public class Destroy : MonoBehaviour
{
    [SerializeField]
    private float time = 5;

    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime * 1f;
        }
        else
            Destroy(gameObject);
    }
}
