using UnityEngine;

namespace Racing{
public class RacingTrain : MonoBehaviour {

    public static Controller controller;
    [HideInInspector]public float speed;
    void Start () {
    }
    
    // Update is called once per frame
    void Update () 
    {
		// Moves along x only; speed 0 stops the train.
		transform.position += speed * Time.deltaTime * Vector3.right;
	}
}
}
