/*
 * Maps the three power-up command strings to their buttons: EnablePowerup grants one, and
 * UpgradeUsed disables it. EnablePowerup plays its sound before matching, so an unknown command
 * still plays the sound and changes nothing. UpgradeUsed plays a looped sound for the fifty-fifty
 * and next-question power-ups only, and does nothing for an unknown command.
 */
using UnityEngine;

using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;

namespace Assets.Code.Games.Trivia
{
	public class Powerups_Manager : MonoBehaviour
	{
		[SerializeField]
		private Powerup_Button _fuel;

		[SerializeField]
		private Powerup_Button _nextQuestion;

		[SerializeField]
		private Powerup_Button _fiftyfifty;

		[SerializeField]
		private Animator _5050Animator;

		[SerializeField]
		private Animator _newQuestionAnimator;

		[SerializeField]
		private Animator _extraFuelAnimator;

		[SerializeField]
		private AudioClip _upgradeSound;

		[SerializeField]
		private AudioClip _nextQSound;

		[SerializeField]
		private AudioClip _enablePowerupSound;

		public bool IsUpgradeActive(string powerupCommand, int accumilatedKM)
		{
			return false;
		}

		/// <summary>
		/// Matching is exact and case-sensitive, and the first match returns, so at most one button
		/// is granted per call.
		/// </summary>
		public void EnablePowerup(string powerup)
		{
			Sound_Manager.Instance.PlaySound(_enablePowerupSound);
			
			if (powerup.Equals("up_5050"))
			{
				_fiftyfifty.UpgradeGranted();

				return;
			}

			if (powerup.Equals("up_fuel"))
			{
				_fuel.UpgradeGranted();

				return;
			}

			if (powerup.Equals("up_nextQ"))
			{
				_nextQuestion.UpgradeGranted();
			}
		}

		/// <summary>
		/// Looped sounds started here are not stopped in this class.
		/// </summary>
		public void UpgradeUsed(string powerup)
		{
			if (powerup.Equals("up_5050"))
			{
				_fiftyfifty.DisableUpgrade();
				Sound_Manager.Instance.PlaySound(_upgradeSound, loop: true);

				return;
			}

			if (powerup.Equals("up_fuel"))
			{
				_fuel.DisableUpgrade();

				return;
			}

			if (powerup.Equals("up_nextQ"))
			{
				_nextQuestion.DisableUpgrade();
				Sound_Manager.Instance.PlaySound(_nextQSound, loop: true);
			}
		}
	}
}
