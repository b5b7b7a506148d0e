/*
 * Draws an aiming guide of moving dots from a fixed start point along a chosen direction. The
 * guide is cut short where a sphere the size of a unit would first touch a wall or an enemy. Awake
 * builds a fixed pool of dot objects and one end marker. UpdateAimDirection turns an angle into a
 * unit vector, and Aiming captures the start point and requests the AIMMING state. The two state
 * coroutines share the pools and m_State: DISABLE_STATE hides everything, while AIMMING_STATE
 * places, rescales and advances every dot each frame until the state changes, then hands off
 * through NextState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5GuideLine : LsState<N5GuideLine.GuideLineState>
{
    public enum GuideLineState
    {
        DISABLE = 0,
        AIMMING,
        END
    }
    public Transform transformArrow;

    public GameObject prefabDot;
    public GameObject prefabDotEnd;
    public int numberOfDot = 10;
    public float lineLength = 20.0f;
    public float lengthBetweenDot = 1.0f;
    public float dotSpeedPerSecond = 5.0f;

    public float maxScale = 1.0f;
    public float minScale = 0.5f;

    private GameObject endObject;
    private GameObject[] arrayGameObjectDot;
    private Transform[] arrayTransformDot;
    /// <summary>
    /// Each dot's current distance from startPosition along aimDirection; AIMMING_STATE advances
    /// these every frame so the dots appear to flow outward.
    /// </summary>
    private float[] arrayDistanceDot;
    private float dotDistanceBetweein;

    private int layerMask;
    /// <summary>
    /// Captured once per Aiming call, so the line does not follow the arrow if it moves afterwards.
    /// </summary>
    private Vector3 startPosition;
    /// <summary>
    /// Stays the zero vector until UpdateAimDirection is first called.
    /// </summary>
    private Vector3 aimDirection;
    public float aimAngle;
    
    void Awake()
    {
        // The pools are sized once here, so numberOfDot must not change after Awake, since the
        // state loops index these arrays by it.
        arrayGameObjectDot = new GameObject[numberOfDot];
        arrayTransformDot = new Transform[numberOfDot];
        arrayDistanceDot = new float[numberOfDot];

        for(int index = 0; index < numberOfDot; ++index)
        {
            GameObject tmParticleObject = Instantiate(prefabDot) as GameObject;
            arrayGameObjectDot[index] = tmParticleObject;
            arrayTransformDot[index] = tmParticleObject.transform;
            arrayTransformDot[index].SetParent(transform);
            tmParticleObject.SetActive(false);
            // Initial flat scale only; AIMMING_STATE overwrites localScale with a uniform scale
            // every frame.
            tmParticleObject.transform.localScale = new Vector3(N5Config.Static.unitRadius * 0.5f, 0.1f, N5Config.Static.unitRadius * 0.5f);
        }      
		
        endObject = Instantiate(prefabDotEnd) as GameObject;
        endObject.transform.SetParent(transform);

        // With the defaults, 20 / 10 gives 2.0 units between dots, so aiming starts them at 0, 2,
        // 4 and so on up to 18.
        dotDistanceBetweein = lineLength / numberOfDot;
        
        // Sphere casts only consider these three layers.
        layerMask = 1 << LayerMask.NameToLayer("wall");
        layerMask |= 1 << LayerMask.NameToLayer("wall_far");
        layerMask |= 1 << LayerMask.NameToLayer("enemy");

        // The end marker is sized to the unit's diameter.
        endObject.transform.localScale = Vector3.one * N5Config.Static.unitRadius * 2.0f;

    }

    void OnEnable()
    {
        // Stops any state coroutine left over from before the object was disabled, and restarts
        // the guide hidden.
        StopAllCoroutines();
        this.Goto(GuideLineState.DISABLE);
    }

    void Update()
    {
        
    }

    public void Aiming()
    {
        startPosition = transformArrow.position;
        SetNextState(GuideLineState.AIMMING);       
    }

    public void UpdateAimDirection(float inDegree)
    {
        float tmMaxAngle = N5Config.Static.maxGuideAngle;

        // Clamping to plus or minus maxGuideAngle also keeps the tangent away from 90 degrees,
        // where it grows without bound.
        if(inDegree > tmMaxAngle)
        {
            inDegree = tmMaxAngle;
        }
        else if(inDegree < -tmMaxAngle)
        {
            inDegree = -tmMaxAngle;
        }
        // The angle is measured from +z toward +x. For example, 45 degrees gives (1, 0, 1),
        // normalized to about (0.707, 0, 0.707), while 0 degrees points straight along +z.
        aimDirection = new Vector3(Mathf.Tan(Mathf.PI * inDegree / 180.0f), 0.0f, 1.0f);
        aimDirection = aimDirection.normalized;
    }

    /// <summary>
    /// Get aim direction (x, -, z)
    /// </summary>
    /// <returns></returns>
    public Vector3 GetCurrentAimDirection()
    {
        return aimDirection;
    }

    #region GAME_LOOP
	

    private IEnumerator DISABLE_STATE()
    {
        int aIndex = 0;

        while (aIndex < arrayTransformDot.Length)
        {
            arrayGameObjectDot[aIndex].gameObject.SetActive(false);
            ++aIndex;
        }

        endObject.SetActive(false);

		
        // Waits until another state is requested, then hands over through NextState.
        while (m_State == GuideLineState.DISABLE)
        {
            yield return null;
        }
        NextState();
        yield break;
    }

    private IEnumerator AIMMING_STATE()
    {
        
        {
            int aIndex = 0;
            while (aIndex < numberOfDot)
            {
                arrayTransformDot[aIndex].gameObject.SetActive(true);
                // Each time aiming begins, the dots restart evenly spaced from the start point.
                arrayDistanceDot[aIndex] = aIndex * dotDistanceBetweein;
                ++aIndex;
            }
        }
        endObject.SetActive(true);

        float tmRadius = N5Config.Static.unitRadius;

        while(m_State == GuideLineState.AIMMING)
        {
            RaycastHit hitData;
            // Casts a sphere of unit radius, so the line stops where the unit's body, not its
            // centre line, would touch something.
            bool isHitted = Physics.SphereCast(startPosition, tmRadius, aimDirection, out hitData, lineLength, layerMask);         
            if(isHitted)
            {
                // Backs off from the contact point along the surface normal by one radius, roughly
                // where the unit's centre would be at impact; the end marker goes there.
                Vector3 wayPoint = hitData.point + hitData.normal * tmRadius;
                var reflection = Vector3.Reflect(aimDirection, hitData.normal);

                float lengthRemain = lineLength - hitData.distance;
                // This reduces to the hit distance minus 1.5 radii. With a hit at 8 and a radius
                // of 0.5 it is 7.25, so with spacing 2 the dots at 0, 2, 4 and 6 show and later
                // ones hide, leaving a gap before the end marker.
                float lengthFirst = lineLength - lengthRemain - tmRadius * 1.5f;
                
                {
                    int aIndex = 0;
                    while (aIndex < numberOfDot)
                    {
                        GameObject dotObject = arrayTransformDot[aIndex].gameObject;
                        if (arrayDistanceDot[aIndex] < lengthFirst)
                        {
                            if (!dotObject.activeSelf)
                            {
                                dotObject.SetActive(true);
                            }
                            arrayTransformDot[aIndex].position = startPosition + arrayDistanceDot[aIndex] * aimDirection;
                        }
                        else
                        {
                            if (dotObject.activeSelf)
                            {
                                dotObject.SetActive(false);
                            }
                        }

                        ++aIndex;
                    }
                }

                endObject.transform.position = wayPoint;
            }
            else
            {
                // When nothing is hit, every dot shows along the full line and the marker sits at
                // its far end.
                int aIndex = 0;
                while (aIndex < numberOfDot)
                {
                    Vector3 nextPosition = startPosition + arrayDistanceDot[aIndex] * aimDirection;
                    arrayTransformDot[aIndex].position = nextPosition;
                    if (!arrayGameObjectDot[aIndex].activeSelf)
                    {
                        arrayGameObjectDot[aIndex].SetActive(true);
                    }
                    ++aIndex;
                }
                endObject.transform.position = startPosition + aimDirection * lineLength;
            }
            {
                int aIndex = 0;
                while (aIndex < numberOfDot)
                {
                    // Dots grow with distance. With the defaults of 0.5 to 1.0 over 20 units, a
                    // dot at distance 10 gets scale 0.75.
                    arrayTransformDot[aIndex].localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, arrayDistanceDot[aIndex] / lineLength);

                    // The distance advances after placing, so the new value is drawn next frame; a
                    // dot that passes lineLength wraps back to the start.
                    arrayDistanceDot[aIndex] += dotSpeedPerSecond * Time.deltaTime;

                    if (arrayDistanceDot[aIndex] > lineLength)
                    {
                        arrayDistanceDot[aIndex] = 0.0f;
                    }

                    ++aIndex;
                }
            }

            yield return null;
        }
        NextState();
        yield break;
    }
    #endregion
	
}
