/*
 * On each collision, raises the z speed of a body moving slower than a threshold along z by one
 * unit in its current direction. The threshold is 3.25, or 3.25 times N5Config's
 * speedIncreaseRatio while the last EVENT_UNIT_SPEEDUP value received was true.
 */
using UnityEngine;

public class N5CollideWall : MonoBehaviour
{
    bool speedup;
    float checkValue;
    float checkValueSpeedup;

    private void Awake()
    {
        LsEventListener.AddListener("EVENT_UNIT_SPEEDUP", this);

        checkValue = 3.25f;
        // The default ratio of 3 gives 9.75; under either threshold, a body hitting at z speed -2
        // leaves at -3.
        checkValueSpeedup = 3.25f * N5Config.Static.speedIncreaseRatio;
    }
    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void EVENT_UNIT_SPEEDUP(bool inEnable)
    {
        speedup = inEnable;
    }

    void OnCollisionEnter(Collision inCollider)
    {
        Vector3 rigidbodyVelocityTemp = inCollider.rigidbody.velocity;
        
        if (Mathf.Abs(rigidbodyVelocityTemp.z) < (speedup ? checkValueSpeedup : checkValue))
        {
            // A z speed of exactly 0 is left unchanged.
            if (rigidbodyVelocityTemp.z > 0)
                rigidbodyVelocityTemp.z++;
            else if (rigidbodyVelocityTemp.z < 0)
                rigidbodyVelocityTemp.z--;
            inCollider.rigidbody.velocity = rigidbodyVelocityTemp;
        }
    }
}
