/*
 * Starts the enemy's two eye animations on one shared random frame and, when a shadow cast node is
 * set, spawns a flat shadow child that follows that node every frame.
 */
using UnityEngine;
using System;

public class DefenceEnemy : MonoBehaviour {
	[SerializeField]
	GameObject m_boneHand;
	[SerializeField]
	GameObject shadowCastNode;
	GameObject _shadow;

	[SerializeField]
	exSprite[] eyes = new exSprite[2];

	public GameObject GetRightHand(){
		return m_boneHand;
	}

	void Start () {
		if(eyes[0] != null)
		{
			var len = eyes[0].GetComponent<exSpriteAnimation>().animations[0].length;
			// The first animation's length times 60 gives the upper bound for a random frame
			// index, and both eyes get the same frame so they stay in step.
			len = UnityEngine.Random.Range(0f, len * 60 );
			eyes[0].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim",(int)len);
			eyes[1].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim", (int)len);
			
		}
		if(shadowCastNode != null)
		{
			_shadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
			_shadow.transform.parent = transform;
			_shadow.transform.localPosition = new Vector3(0f, 0f, 0f);
			_shadow.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			_shadow.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(_shadow != null)
		{
			// Only the node's x and z are copied, and the height stays fixed at -3.5.
			_shadow.transform.position = new Vector3(shadowCastNode.transform.position.x, -3.5f, shadowCastNode.transform.position.z);
		}
	}
}
