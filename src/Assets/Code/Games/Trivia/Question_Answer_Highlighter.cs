/*
 * Plays the animator's "show" and "hide" triggers to mark or unmark a question answer.
 */
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
	public class Question_Answer_Highlighter : MonoBehaviour
	{
		[SerializeField]
		private Animator _animator;

		public void Highlight()
		{
			_animator.SetTrigger("show");
		}

		public void Hide()
		{
			_animator.SetTrigger("hide");
		}
	}
}
