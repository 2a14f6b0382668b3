/*
 * Downloads trivia question audio clips from the game server, and in picture games the matching
 * pictures too, and buffers them in queues for the game to take. Ids arrive through SetData, which
 * is held back until SetGame has chosen the mode. Each successful download starts the next one. In
 * picture mode the picture for an id is fetched first, and SetPicture then dequeues that id and
 * fetches its audio. LoadRoadblockQuestion clears the queues and bumps a generation counter, so
 * audio downloads already in flight discard their result.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games._Common;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.Games.Trivia.Game_Modes
{
	public class Asset_Player : MonoBehaviour
	{
		#region DataMembers

		private readonly Queue<AudioClip> _roadblockQuestions = new Queue<AudioClip>();
		private readonly Queue<AudioClip> _audioQuestions = new Queue<AudioClip>();
		/// <summary>
		/// Ids still to fetch. In picture mode LoadNextPicture only peeks the head, and
		/// LoadNextQuestion removes it after the picture has arrived.
		/// </summary>
		private readonly Queue<int> _dataIds = new Queue<int>();
		/// <summary>
		/// Created only by SetGame(true) and null in audio mode, so IsPictureExist and
		/// GetLastPicture need picture mode.
		/// </summary>
		private Queue<Picture_Server> _pictures;
		private bool _roadblock;
		private bool _isPictures;
		private bool _started;
		private JsonData _dataStreamTemp;
		private bool _resetQueueTemp;
		/// <summary>
		/// Each audio coroutine captures this value when it starts. LoadRoadblockQuestion
		/// increments it, so an older download that finishes later is dropped instead of enqueued.
		/// </summary>
		private int _loadGeneration;

		#endregion

		#region Methods

		public void SetGame(bool isPictures)
		{
			_isPictures = isPictures;
			if (_isPictures)
				_pictures = new Queue<Picture_Server>();
			_started = true;
			if (_dataStreamTemp != null)
				SetData(_dataStreamTemp, _resetQueueTemp);
		}

		public void SetData(JsonData dataStream, bool resetQueue)
		{
			// Before SetGame only the latest call is kept; an earlier buffered stream is
			// overwritten, not merged.
			if (!_started)
			{
				_dataStreamTemp = dataStream;
				_resetQueueTemp = resetQueue;
			}
			else
			{
				// Clearing does not change _loadGeneration, so a download already in flight still
				// enqueues its clip.
				if (resetQueue)
					ResetCurrentAudioAnswers();
				foreach (JsonData data in dataStream)
				{
					int id = (int) data["i"];
					_dataIds.Enqueue(id);
				}

				StartLoadingDataFromServer();
			}
		}

		private void StartLoadingDataFromServer()
		{
			if (_isPictures)
				LoadNextPicture();
			else
				LoadNextQuestion();
		}

		private void LoadNextPicture()
		{
			if (_dataIds.Count > 0)
				LoadPicturesFromServer(_dataIds.Peek());
		}

		private void LoadNextQuestion()
		{
			if (_dataIds.Count > 0)
				StartCoroutine(LoadAudioFromServer(_dataIds.Dequeue()));
		}

		private IEnumerator LoadAudioFromServer(int questionId, bool roadblock = false)
		{
			int generation = _loadGeneration;
			// Example: id 42 that is not a roadblock gives .../questions/Regular/42_q.ogg. The
			// literal host token is then replaced by Internet.GetHost().
			string audioUrl = "http://XXX/apps/taxiyork/questions/" +
			                  ((roadblock == false) ? "Regular" : "Roadblock") + "/" + questionId + "_q.ogg";
			audioUrl = audioUrl.Replace("XXX", Internet.GetHost());

			using UnityWebRequest www =
				UnityWebRequestMultimedia.GetAudioClip(audioUrl, AudioType.OGGVORBIS);
			// Measured in seconds; a request that runs longer ends with an error and takes the
			// report branch.
			www.timeout = 12;
			// Timing runs only while the global flag is false. The first successful download
			// slower than 2 seconds is reported and sets the flag, which turns the check off.
			if (Globals.General.SOUNDS_DOWNLOAD_DELAY == false)
				Common.StartWatch();
			yield return www.SendWebRequest();
			if (generation != _loadGeneration)
				yield break;

			if (www.isNetworkError || www.isHttpError)
			{
				Exceptions_Handler.Instance.
					SendInitiatedReportForObservation("Asset_Player",
						"LoadAudioFromServer",
						"error loading sound with url: " + audioUrl + " in game: " +
						www.error + " time it took in seconds: " + Common.StopWatch(),
						this);
			}
			else
			{
				AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
				QuestionLoaded(clip);
				// The next download is chained only on success. After an error the chain stops
				// until another load is started.
				StartLoadingDataFromServer();
				if (Globals.General.SOUNDS_DOWNLOAD_DELAY == false && Common.StopWatch() > 2)
				{
					Exceptions_Handler.Instance.
						SendInitiatedReportForObservation("Asset_Player",
							"LoadAudioFromServer",
							"It takes more than 2 seconds to download a sound file in the game!",
							this);
					Globals.General.SOUNDS_DOWNLOAD_DELAY = true;
				}
			}
		}

		private void QuestionLoaded(AudioClip clip)
		{
			_audioQuestions.Enqueue(clip);
			OnNewQuestionLoaded?.Invoke();
		}

		private void LoadPicturesFromServer(int pictureId)
		{
			string url = "http://XXX/apps/taxiyork/pictures/" + pictureId + ".jpg";
			url = url.Replace("XXX", Internet.GetHost());
			StartCoroutine(Object_Mapper.FindObjectOfType<Load_From_Url_Manager>()
				.GetTexture(SetPicture, url, pictureId));
		}

		private void SetPicture(Texture2D texture, int pictureId)
		{
			// The sprite covers the whole texture, with a centre pivot and 100 pixels per unit.
			_pictures.Enqueue(new Picture_Server(pictureId,
				Sprite.Create(texture,
					new Rect(0, 0, texture.width, texture.height),
					new Vector2(0.5f, 0.5f), 100.0f)));
			OnNewPictureLoaded?.Invoke(pictureId);
			// Dequeues the id whose picture just arrived and fetches its audio. When that audio
			// succeeds, it requests the next picture.
			LoadNextQuestion();
		}

		public void ResetCurrentAudioAnswers()
		{
			_audioQuestions.Clear();
			_dataIds.Clear();
			if (_isPictures)
				_pictures.Clear();
		}

		public AudioClip GetLastAudioClip()
		{
			if (_audioQuestions.Count == 0)
				return null;
			return _audioQuestions.Dequeue();
		}

		public bool IsPictureExist()
		{
			return _pictures.Count != 0;
		}

		public bool IsQuestionExist()
		{
			return _audioQuestions.Count != 0;
		}

		/// <summary>
		/// Discards queued pictures until one with the requested id is found. Example: with ids [5,
		/// 7, 9], a request for 7 drops 5, returns 7 and leaves 9. With no match the queue ends
		/// empty and null is returned.
		/// </summary>
		public Sprite GetLastPicture(int pictureId)
		{
			if (_pictures.Count != 0)
			{
				Picture_Server pic = _pictures.Dequeue();
				if (pic.PictureId == pictureId)
					return pic.Sprite;
				return GetLastPicture(pictureId);
			}

			return null;
		}

		public int GetCount()
		{
			return _audioQuestions.Count;
		}

		public void ReleaseSound()
		{
		}

		public void LoadRoadblockQuestion(int questionId)
		{
			ResetCurrentAudioAnswers();
			// Bumped before the roadblock load starts, so that load carries the new generation and
			// only earlier ones are ignored.
			_loadGeneration++;
			StartCoroutine(LoadAudioFromServer(questionId, true));
			if (_isPictures)
				LoadPicturesFromServer(questionId);
		}

		#endregion

		public delegate void NewPictureLoaded(int pictureId);

		public delegate void NewQuestionLoaded();

		/// <summary>
		/// These are public delegate fields, not events, so assigning with = replaces any earlier
		/// subscriber.
		/// </summary>
		public NewPictureLoaded OnNewPictureLoaded;

		public NewQuestionLoaded OnNewQuestionLoaded;
	}
}
