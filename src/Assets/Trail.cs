/*
 * Has no behaviour: Start and Update are both empty.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{

    void Start()
    {
    }


    void Update()
    {
    }
}
