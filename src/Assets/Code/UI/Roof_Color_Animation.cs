/*
 * Animates the 22 roof tile Animators, which are this object's children, in timed column sweeps.
 * An idle sweep repeats by restarting itself, while a right or wrong answer stops the idle sweep
 * on the main layer, sets idle false so a running sweep quits, and flashes green or red across the
 * answer rows. The idle and gameEnded flags together decide whether the idle loop reschedules.
 * Columns list 1-based tile numbers, with -1 marking an empty slot.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.UI {
    public class Roof_Color_Animation : MonoBehaviour {
        
        /// <summary>
        /// Only the main layer runs or stops the idle sweep.
        /// </summary>
        [SerializeField]
        private bool _mainLayer;
        private const int NUM_OF_TILES = 22;

        /// <summary>
        /// Filled in Start from the children in hierarchy order; index equals tile number minus 1.
        /// </summary>
        private Animator[] _roofTilesAnimators;

        /// <summary>
        /// 12 idle columns of up to 2 tile numbers; -1 pads short columns, e.g. {11, -1} animates
        /// only tile index 10.
        /// </summary>
        private int[,] coloumsIdle = new int[,] {
            { 11, -1},
            { 1, 12},
            { 2, 13},
            { 3, 14},
            { 4, 15},
            { 5, 16},
            { 6, 17},
            { 7, 18},
            { 8, 19},
            { 9, 20},
            { 10, 21},
            { 22, -1}
        };

        /// <summary>
        /// 6 answer rows of up to 4 tile numbers; each row lights together, one row per 0.25 s.
        /// </summary>
        private int[,] coloumsAnswered = new int[,] {
            { 5, 6 , 16, 17},
            { 4, 7 , 15, 18},
            { 3, 8 , 14, 19},
            { 2, 9 , 13, 20},
            { 1, 10, 12, 21},
            { 11, 22, -1, -1}
        };

        private const float DELAY_BETWEEN_GREEN_TILES = 0.12f;

        /// <summary>
        /// Cleared by an answer animation; a running idle sweep checks it before each column and
        /// stops.
        /// </summary>
        private bool idle = true;
        /// <summary>
        /// Set from outside; when true the idle sweep doesn't schedule another pass.
        /// </summary>
        private bool gameEnded;

        private IEnumerator _runIdleAnimation;


        public Animator[] RoofTilesAnimators { get { return _roofTilesAnimators; } }
        public bool GameEnded { get { return gameEnded; } set { gameEnded = value; } }


        void Start() {
            // Created up front so the StopCoroutine calls have an enumerator before RunIdle ever
            // started one.
            _runIdleAnimation = RunIdleAnimation();

            _roofTilesAnimators = new Animator[NUM_OF_TILES];
            int i = 0;
            // Child order defines tile numbering: the first child is tile 1.
            foreach(Transform child in transform) {
                _roofTilesAnimators[i++] = child.gameObject.GetComponent<Animator>();
            }
        }

        public void RunIdle() {
            // A finished or stopped enumerator can't be restarted from the beginning, so the
            // stored one is stopped and replaced with a fresh one before starting.
            if(_mainLayer)
            {
                StopCoroutine(_runIdleAnimation);
                _runIdleAnimation = RunIdleAnimation();
                StartCoroutine(_runIdleAnimation);
            }
        }

        public void ToggleAnimators(bool state) {
            // Disabling stops the idle loop; enabling doesn't restart it, RunIdle must be called
            // for that.
            if(!state) {
                StopCoroutine(_runIdleAnimation);
            }

            foreach(Animator animator in _roofTilesAnimators) {
                animator.enabled = state;
            }
        }

        public void WrongAnswer() {
            StartCoroutine(RunWrongAnimation());
        }

        public void RightAnswer(bool lastLayer) {
            StartCoroutine(RunRightAnimation(lastLayer));
        }


        IEnumerator RunWrongAnimation()
        {
            // Secondary layers skip the idle handling and only flash.
            if(_mainLayer)
            {
                StopCoroutine(_runIdleAnimation);
                idle = false;

                foreach(Animator animator in _roofTilesAnimators)
                {
                    animator.SetBool("back_to_idle", false);
                }
            }
            // Row count is Length divided by columns: 24 / 4 = 6 rows, so six steps 0.25 s apart.
            for(int i = 0; i < coloumsAnswered.Length / coloumsAnswered.GetLength(1); i++) {
                // Tile numbers are 1-based; -1 padding becomes -2 and is skipped by the >= 0
                // checks.
                int fTileIndex = coloumsAnswered[i, 0] - 1;
                int sTileIndex = coloumsAnswered[i, 1] - 1;
                int tTileIndex = coloumsAnswered[i, 2] - 1;
                int foTileIndex = coloumsAnswered[i, 3] - 1;

                if(fTileIndex >= 0)
                    _roofTilesAnimators[fTileIndex].SetBool("red", true);
                
                if(sTileIndex >= 0)
                    _roofTilesAnimators[sTileIndex].SetBool("red", true);
                
                if(tTileIndex >= 0)
                    _roofTilesAnimators[tTileIndex].SetBool("red", true);
                
                if(foTileIndex >= 0)
                    _roofTilesAnimators[foTileIndex].SetBool("red", true);

                yield return new WaitForSeconds(0.25f);
            }

            // All tiles drop red together after the sweep, then 1 s later back_to_idle is set; the
            // idle coroutine isn't restarted here.
            foreach(Animator animator in _roofTilesAnimators) {
                animator.SetBool("red", false);
            }

            yield return new WaitForSeconds(1f);

            idle = true;
            foreach(Animator animator in _roofTilesAnimators)
            {
                animator.SetBool("back_to_idle", true);
            }
        }

        /// <summary>
        /// Mirrors RunWrongAnimation using the green parameter instead of red.
        /// </summary>
        IEnumerator RunRightAnimation(bool lastLayer)
        {
            if(_mainLayer)
            {
                StopCoroutine(_runIdleAnimation);
                idle = false;

                foreach(Animator animator in _roofTilesAnimators)
                {
                    animator.SetBool("back_to_idle", false);
                }
            }

            for(int i = 0; i < coloumsAnswered.Length / coloumsAnswered.GetLength(1); i++) {
                int fTileIndex = coloumsAnswered[i, 0] - 1;
                int sTileIndex = coloumsAnswered[i, 1] - 1;
                int tTileIndex = coloumsAnswered[i, 2] - 1;
                int foTileIndex = coloumsAnswered[i, 3] - 1;

                if(fTileIndex >= 0)
                    _roofTilesAnimators[fTileIndex].SetBool("green", true);
                
                if(sTileIndex >= 0)
                    _roofTilesAnimators[sTileIndex].SetBool("green", true);
                
                if(tTileIndex >= 0)
                    _roofTilesAnimators[tTileIndex].SetBool("green", true);
                
                if(foTileIndex >= 0)
                    _roofTilesAnimators[foTileIndex].SetBool("green", true);

                yield return new WaitForSeconds(0.25f);
            }

            foreach(Animator animator in _roofTilesAnimators) {
                animator.SetBool("green", false);
            }

            yield return new WaitForSeconds(1f);

            idle = true;
            foreach(Animator animator in _roofTilesAnimators)
            {
                animator.SetBool("back_to_idle", true);
            }
        }
        
        private void AnimateGreenRoofState(bool isOn, int i)
        { 
            int fTileIndex = coloumsAnswered[i, 0] - 1;
            int sTileIndex = coloumsAnswered[i, 1] - 1;
            int tTileIndex = coloumsAnswered[i, 2] - 1;
            int foTileIndex = coloumsAnswered[i, 3] - 1;

            if(fTileIndex >= 0)
                _roofTilesAnimators[fTileIndex].SetBool("green", isOn);

            if(sTileIndex >= 0)
                _roofTilesAnimators[sTileIndex].SetBool("green", isOn);

            if(tTileIndex >= 0)
                _roofTilesAnimators[tTileIndex].SetBool("green", isOn);

            if(foTileIndex >= 0)
                _roofTilesAnimators[foTileIndex].SetBool("green", isOn);
        }

        IEnumerator RunIdleAnimation() {
            // 24 / 2 = 12 columns, 0.75 s each, so an uninterrupted pass takes 9 s plus the 0.5 s
            // pause.
            for(int i = 0; i < coloumsIdle.Length / coloumsIdle.GetLength(1); i++) {
                // Answer animations set idle false, ending the sweep early.
                if(!idle) {
                    break;
                }

                int fTileIndex = coloumsIdle[i, 0] - 1;
                int sTileIndex = coloumsIdle[i, 1] - 1;

                if(fTileIndex >= 0)
                    _roofTilesAnimators[fTileIndex].SetTrigger("idle");

                if(sTileIndex >= 0)
                    _roofTilesAnimators[sTileIndex].SetTrigger("idle");

                yield return new WaitForSeconds(0.75f);
            }
            
            // Only after a pass that wasn't interrupted are all tiles' idle flags cleared.
            if(idle) {
                foreach(Animator animator in _roofTilesAnimators) {
                    animator.SetBool("idle", false);
                }
            }

            yield return new WaitForSeconds(0.5f);

            // Self-rescheduling loop: RunIdle stops this enumerator and starts a new one, on the
            // main layer only.
            if(idle && !gameEnded)
                RunIdle();
        }
        
    }
}
