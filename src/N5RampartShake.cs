/*
 * Component with an empty Start, so attaching it adds no behaviour.
 */
using UnityEngine;

public class N5RampartShake : MonoBehaviour
{
	void Start ()
	{
		
	}
}
