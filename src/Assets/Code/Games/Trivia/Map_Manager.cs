/*
 * Drives the trivia route map: a progress bar filled toward 1000 km, a distance caption, and
 * animator triggers for roadblocks and checkpoints. Two dictionaries hold the km marks of stations
 * not yet reached. UpdateBoardKmMeter receives the new distance, uses up at most one roadblock and
 * one checkpoint per call, and sets the _roadblock, _checkpoint and _lastRoadblock flags. Later
 * calls read these flags: RoadblockPassed picks its trigger from _lastRoadblock, and CheckPoint
 * plays its animation only while _checkpoint is set. Delayed coroutines then rewrite the caption
 * with the km left to the nearest remaining station.
 */
using DG.Tweening;
using RTLTMPro;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Map_Manager : MonoBehaviour
    {
        [SerializeField] Animator _animator;
        [SerializeField] RTLTextMeshPro _distanceText;
        [SerializeField] Image _progress;
        /// <summary>
        /// Indexed 0 to 4 in the order of the checkpoints at 90, 190, 310, 430 and 700 km, so it
        /// needs at least five sprites.
        /// </summary>
        [SerializeField] Sprite[] _checkpointCoins;
        [SerializeField] Image _checkpointMapCoins;
        [SerializeField] Image _cab;

        private void Start()
        {
            ResetRoadblocksStations();
            ResetCheckpointsStations();
        }

        /// <summary>
        /// Keys are station km marks, added in ascending order. A reached station is removed, so
        /// First() is read as the nearest remaining one. The bool values are never read.
        /// </summary>
        private Dictionary<int, bool> _roadblocksKm = new Dictionary<int, bool>();
        private Dictionary<int, bool> _checkpointsKm = new Dictionary<int, bool>();

        /// <summary>
        /// Only swaps the cab sprite, loading the London map image asynchronously; other games keep
        /// the default sprite.
        /// </summary>
        public void LondonGame(bool isLondon)
        {
            if (!isLondon)
            {
                return;
            }

            Addressables.LoadAssetAsync<Sprite>("Assets/Textures/NY/Addressables/Game/Map/london.png").Completed += handle =>
                {
                    _cab.sprite = handle.Result;
                }; ;
        }
        private void ResetRoadblocksStations()
        {
            _roadblocksKm.Add(550, false);
            _roadblocksKm.Add(850, false);
            _roadblocksKm.Add(1000, false);
        }

        private void ResetCheckpointsStations()
        {
            _checkpointsKm.Add(90, false);
            _checkpointsKm.Add(190, false);
            _checkpointsKm.Add(310, false);
            _checkpointsKm.Add(430, false);
            _checkpointsKm.Add(700, false);
        }

        public void NextQuestion()
        {
            _animator.SetTrigger("next_question");
        }

        public void StartRoadblock()
        {
            _animator.SetTrigger("start_roadblock");
        }

        public void StartCheckpoint()
        {
            _animator.SetTrigger("start_checkpoint");
        }

        public void CheckpointPassed()
        {
            _animator.SetTrigger("checkpoint_passed");
        }

        /// <summary>
        /// Fires the final trigger when the roadblock just reached was the last one, and the
        /// regular passed trigger otherwise. The caption uses the singular Hebrew form for one
        /// player and the plural form for more.
        /// </summary>
        public void RoadblockPassed(int playersCount)
        {
            if (_lastRoadblock)
            {
                _animator.SetTrigger("milion");
            }
            else
            {
                _animator.SetTrigger("roadblock_passed");
            }
            _distanceText.text = playersCount == 1 ? "כל הכבוד! עברת את המחסום" : "כל הכבוד! עברתם את המחסום";
        }

        public void MillionReached()
        {
            _animator.SetTrigger("million");
        }

        /// <summary>
        /// Shares its logic with ReturnToKM, which differs only in its delay (2 versus 10 seconds).
        /// The roadblock is chosen when no checkpoints remain or when the nearest checkpoint lies
        /// past the nearest roadblock. Example: at 600 km with 700 and 850 left, it shows 700 - 600
        /// = 100.
        /// </summary>
        IEnumerator ShowKmLeftToMillion(int km)
        {
            yield return new WaitForSeconds(2);
            var distance = "X ק\"מ לתחנה הבאה";
            if (_checkpointsKm.Count == 0 || (_roadblocksKm.Count > 0 && _checkpointsKm.First().Key > _roadblocksKm.First().Key))
            {
                _distanceText.text = distance.Replace("X", (_roadblocksKm.First().Key - km).ToString());
            }
            else if (_checkpointsKm.Count > 0)
            {
                _distanceText.text = distance.Replace("X", (_checkpointsKm.First().Key - km).ToString());
            }
        }

        IEnumerator ReturnToKM(int km)
        {
            yield return new WaitForSeconds(10);
            var distance = "X ק\"מ לתחנה הבאה";
            if (_checkpointsKm.Count == 0 || (_roadblocksKm.Count > 0 && _checkpointsKm.First().Key > _roadblocksKm.First().Key))
            {
                _distanceText.text = distance.Replace("X", (_roadblocksKm.First().Key - km).ToString());
            }
            else if (_checkpointsKm.Count > 0)
            {
                _distanceText.text = distance.Replace("X", (_checkpointsKm.First().Key - km).ToString());
            }
        }

        private bool _roadblock;
        private bool _checkpoint;
        private bool _lastRoadblock;

        public void UpdateBoardKmMeter(int km, int playersCount)
        {
            // Tweens the fill over one second; for example, 550 km gives 0.55.
            _progress.DOFillAmount(km / 1000f, 1);
            foreach (var roadblock in _roadblocksKm)
            {
                if (roadblock.Key <= km)
                {
                    StartRoadblock();
                    // Removing an entry during the foreach works only because the loop breaks
                    // right after; continuing the enumeration would throw.
                    _roadblocksKm.Remove(roadblock.Key);
                    if (_roadblocksKm.Count == 0)
                    {
                        _lastRoadblock = true;
                    }
                    _roadblock = true;
                    _distanceText.text = playersCount == 1 ? "הגעת למחסום" : "הגעתם למחסום";
                    break;
                }
            }

            // Runs even when a roadblock matched above, so one call can start both. A checkpoint
            // also schedules the caption to return to the km-left text after ten seconds.
            foreach (var checkpoint in _checkpointsKm)
            {
                if (checkpoint.Key <= km)
                {
                    switch (checkpoint.Key)
                    {
                        case 90:
                            _checkpointMapCoins.sprite = _checkpointCoins[0];
                            break;
                        case 190:
                            _checkpointMapCoins.sprite = _checkpointCoins[1];
                            break;
                        case 310:
                            _checkpointMapCoins.sprite = _checkpointCoins[2];
                            break;
                        case 430:
                            _checkpointMapCoins.sprite = _checkpointCoins[3];
                            break;
                        case 700:
                            _checkpointMapCoins.sprite = _checkpointCoins[4];
                            break;
                    }
                    _checkpointMapCoins.SetNativeSize();
                    StartCheckpoint();
                    _checkpointsKm.Remove(checkpoint.Key);
                    _distanceText.text = playersCount == 1 ? "יפה מאוד, הגעת לתחנה!" : "יפה מאוד, הגעתם לתחנה!";

                    StartCoroutine(ReturnToKM(km));
                    _checkpoint = true;
                    break;
                }
            }

            // When neither station is reached, a non-zero km advances to the next question, shows
            // the distance driven, and after two seconds shows the km left. At km 0 only the
            // progress bar changes.
            if (!_roadblock && !_checkpoint)
            {


                if (km != 0)
                {
                    var distanceShow = "נסעתם X ק\"מ ";
                    _distanceText.text = distanceShow.Replace("X", km.ToString());
                    NextQuestion();
                    StartCoroutine(ShowKmLeftToMillion(km));
                }
            }
            else
            {
                // Only _roadblock is cleared here; _checkpoint stays set until CheckPoint uses it.
                _roadblock = false;
            }
        }

        /// <summary>
        /// Acts only after an UpdateBoardKmMeter call that reached a checkpoint; otherwise it does
        /// nothing.
        /// </summary>
        public void CheckPoint()
        {
            if (_checkpoint)
            {
                CheckpointPassed();
                _checkpoint = false;
            }
        }

        public void GameWon()
        {
            _distanceText.text = "כל הכבוד! הגעתם ליעד!";
        }
    }

}
