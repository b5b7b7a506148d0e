/*
 * Pooled debris effect. Awake records the starting local pose of every listed rigidbody. Crash
 * puts each piece back in that pose and throws it with random linear and angular velocity plus a
 * push along the impact vector. Update hands the object back to LsObjectPool once more than a
 * second has passed since Crash.
 */
using UnityEngine;

public class N5Crash : MonoBehaviour
{
    public Rigidbody[] arrayRigidBody;
    Quaternion[] arrayOriginLocalRotate;
    Vector3[] arrayOriginLocalPosition;

    float elapsedTime;

    void Awake()
    {
        arrayOriginLocalPosition = new Vector3[arrayRigidBody.Length];
        arrayOriginLocalRotate = new Quaternion[arrayRigidBody.Length];
        for (int i = 0; i < arrayRigidBody.Length; i++)
        {
            arrayOriginLocalPosition[i] = arrayRigidBody[i].transform.localPosition;
            arrayOriginLocalRotate[i] = arrayRigidBody[i].transform.localRotation;
        }
    }

    void OnEnable()
    {
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
        // elapsedTime is reset only in Crash, so a reused object must be crashed when taken from
        // the pool, or this returns it on its first frame.
        if (elapsedTime > 1.0f)
            LsObjectPool.Static.Return(gameObject);
    }

    public void Crash(Vector3 inImpactVector)
    {
        float velocityRange = 5.0f;
        float angularVelocityRange = 640;
        elapsedTime = 0;
        for (int i = 0; i < arrayRigidBody.Length; i++)
        {
            arrayRigidBody[i].transform.localPosition = arrayOriginLocalPosition[i];
            arrayRigidBody[i].transform.localRotation = arrayOriginLocalRotate[i];

            // Upward speed always falls between 10 and 35; an impact vector of (0,0,1) adds 5 to
            // each piece's z speed.
            arrayRigidBody[i].velocity =
                new Vector3(
                    Random.Range(-velocityRange, velocityRange),
                    Random.Range(10.0f, 35.0f),
                    Random.Range(-velocityRange, velocityRange)
                    )
                + inImpactVector * velocityRange * 1.0f;
            arrayRigidBody[i].angularVelocity =
                new Vector3(
                    Random.Range(-angularVelocityRange, angularVelocityRange),
                    Random.Range(-angularVelocityRange, angularVelocityRange),
                    Random.Range(-angularVelocityRange, angularVelocityRange)
                    );
        }
    }
}
