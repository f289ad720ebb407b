/*
 * Plays the select or unselect state on its Animator; Washing.Controller calls these for each
 * cleaning step's tool.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Tool : MonoBehaviour
{
	public Animator animator;
	public string selectAnimation = "Select";
	public string unselectAnimation = "Unselect";

	public void Select ()
	{
		
		animator.Play(selectAnimation);
	}

	public void Unselect ()
	{
		animator.Play(unselectAnimation);
	}
}
