/*
 * Drives the fisher character. Init finds the child components (state manager, rod, perks, tools,
 * animator, investing) and must run before Update, which uses them. While no event is active, an
 * idle player falls asleep after timeToFallAsleep seconds without a tap and a sleeping one rolls a
 * moustache flicker every 1.75 s; CatchFish records taps and wakes the player. It also runs the
 * autorod tap coroutines, plays the big-fish animations with input locks, and randomizes, saves
 * and reloads clothing colors.
 */
using System.Collections;
using System.Collections.Generic;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Serialization;

namespace ClickerFishing {
	public class Player : MonoBehaviour {
		
		[SerializeField] private FishingRod _fishingRod;
		/// <summary>
		/// Autorods whose AutomaticTaps coroutines run on this component, so StopAllCoroutines here
		/// halts all of them.
		/// </summary>
		[SerializeField] private List<Autorod> _autorods;
		[SerializeField] private Investing _investing;
		
		public ParticleSystem _zParticles;
		public Transform autorodTransform;
		
		// Rendering
		public Anima2D.SpriteMeshInstance shirtSprite;
		public Anima2D.SpriteMeshInstance pantsLeftSprite;
		public Anima2D.SpriteMeshInstance pantsRightSprite;
		public Anima2D.SpriteMeshInstance hatSprite;
		public Anima2D.SpriteMeshInstance moustacheLeftSprite;
		public Anima2D.SpriteMeshInstance moustacheRightSprite;
		public Transform fishEffectSpawnPoint;
		
		private ToolManager _playerContraptions;
		public PerkManager _perkManager;
		
		private Animator _animator;
		private PlayerStateManager _stateManager;
		private EventManager _eventManager;

		/// <summary>
		/// Time of the last tap; idle time is measured from it.
		/// </summary>
		private float _lastTapTime;

		public FishingRod FishingRod {
			get { return _fishingRod; }
		}

		public List<Autorod> Autorods {
			get { return _autorods; }
		}
		
		public Investing Investing {
			get { return _investing; }
		}

		public PerkManager PerkManager {
			get { return _perkManager; }
		}

		public ToolManager ContraptionManager {
			get { return _playerContraptions; }
		}
		
		public float timeToFallAsleep = 3f;
		private bool isAsleep;
		public int moustacheFlickerChance = 10;
		/// <summary>
		/// Time of the last flicker roll while sleeping.
		/// </summary>
		private float _moustacheFlickerTimer;
		

		public void Init() {
			// Color lists are initialized before any ChangeColors call draws from them.
			PlayerColorConfig.InitializeLists();
			_stateManager = GetComponentInChildren<PlayerStateManager>();
			_fishingRod = GetComponentInChildren<FishingRod>();
			_perkManager = GetComponentInChildren<PerkManager>();
			_eventManager = Globals.Instance.EventManager;
			_animator = GetComponentInChildren<Animator>();
			_playerContraptions = GetComponentInChildren<ToolManager>();
			_fishingRod.Initialize();
			
			_investing = GetComponentInChildren<Investing>();
		}

		private void Update() {
			// All state handling pauses while an event is active.
			if (_eventManager.currentActiveEvent != null)
				return;

			switch (_stateManager.CurrentState) {
				case PlayerStateManager.StateType.Idle: {
					// With timeToFallAsleep 3, a player last tapping at 10 s falls asleep on the
					// first frame at or after 13 s.
					if (Time.time - _lastTapTime >= timeToFallAsleep)
						ToggleSleep();
					break;
				}
				case PlayerStateManager.StateType.Sleeping: {
					if (Time.time - _moustacheFlickerTimer >= (1.75f))
						MoustacheFlicker();
					break;
				}
				case PlayerStateManager.StateType.BigFish: {
					break;
				}
			}
		}

		public void AddAutorod(Autorod autorod) {
			_autorods.Add(autorod);
			// Each added rod's tap loop starts at once.
			StartCoroutine(autorod.AutomaticTaps());
		}

		public IEnumerator PauseAutorods(float time) {
			// Stops every coroutine on this component, including autorod taps, then restarts one
			// tap loop per rod after the wait.
			StopAllCoroutines();
			yield return new WaitForSeconds(time);
			foreach (var autorod in _autorods) {
				StartCoroutine(autorod.AutomaticTaps());
			}
		}

		public void ShowAutorodSprite(bool show) {
			autorodTransform.gameObject.SetActive(show);

			if (!show) {
				StopAllCoroutines();
				// Hiding also drops the rods, so PauseAutorods restarts none until AddAutorod adds
				// more.
				_autorods.Clear();
			}
		}

		public void LoadColors() {
			// Saved colors are applied only after at least one ascension; before that the scene's
			// default colors stay.
			if (Global.Instance.CurrentGameData.ascensions <= 0)
				return;

			var playerData = Global.Instance.CurrentGameData.playerData;
			shirtSprite.color = new Color(playerData.shirtColor[0], playerData.shirtColor[1], playerData.shirtColor[2]);
			pantsLeftSprite.color = new Color(playerData.pantsColor[0], playerData.pantsColor[1], playerData.pantsColor[2]);
			// Both pant legs and both moustache halves share one color, so only the left sprite's
			// color is stored.
			pantsRightSprite.color = pantsLeftSprite.color;
			hatSprite.color = new Color(playerData.hatColor[0], playerData.hatColor[1], playerData.hatColor[2]);
			moustacheLeftSprite.color = new Color(playerData.moustacheColor[0], playerData.moustacheColor[1], playerData.moustacheColor[2]);
			moustacheRightSprite.color = moustacheLeftSprite.color;
		}

		private void MoustacheFlicker() {
			// The roll is 0 to 99 and the check is inclusive, so a chance of 10 matches 11 of 100
			// values.
			int roll = Random.Range(0, 100);

			if (roll <= moustacheFlickerChance) {
				_animator.SetInteger("animState", 4);
			}
			else {
				_animator.SetInteger("animState", 1);
			}

			// Resets the 1.75 s wait whether or not the flicker played.
			_moustacheFlickerTimer = Time.time;
		}

		private void ToggleSleep() {
			// No sleeping or waking during the Tap10x tutorial step.
			if (Globals.Instance.GameManager.TutorialManager.currentStateType ==
			    TutorialManager.TutorialStateType.Tap10x)
				return;
			
			// One method both sleeps and wakes; isAsleep and the Z particles must stay in step
			// with the state manager.
			isAsleep = !isAsleep;
			if (isAsleep) {
				_zParticles.gameObject.SetActive(true);
				_stateManager.ChangeState(PlayerStateManager.StateType.Sleeping);
			}
			else {
				_zParticles.gameObject.SetActive(false);
				_stateManager.ChangeState(PlayerStateManager.StateType.Idle);
			}
		}

		public void PlayBigFishEndAnimation(bool caughtFish) {
			if (caughtFish) {
				_animator.Play("player_bigFishWin",-1, 0f);
				// Input stays locked for 2.2 s after a win or 2.8 s after a loss.
				StartCoroutine(Globals.Instance.InputManager.InputLockTimer(2.2f));
			}
			else {
				_animator.Play("player_bigFishLose",-1, 0f);
				StartCoroutine(Globals.Instance.InputManager.InputLockTimer(2.8f));
			}
		}

		public void PlayBigFishAlertAnimation() {
			_animator.Play("player_bigFishAlert", -1, 0f);
		}

		public void PlayBigFishAnimation() {
			// Checks layer 0's current state to choose animState 0 or 3.
			if (_animator.GetCurrentAnimatorStateInfo(0).IsName("player_catchingBigFish"))
				_animator.SetInteger("animState", 0);
			else {
				_animator.SetInteger("animState", 3);
			}
		}

		public void CatchFish() {
			// Each tap restarts the idle countdown used by Update.
			_lastTapTime = Time.time;

			if (isAsleep)
				ToggleSleep();
			
			// Restarts the catch animation from its first frame even if it is already playing.
			_animator.Play("player_catchFish", -1, 0f);
			_fishingRod.CatchFish();
		}

		public void BigFishStarted(bool started) {
			if (started) {
				// Clears sleep directly, bypassing ToggleSleep and its tutorial check, before
				// switching to the BigFish state.
				isAsleep = false;
				_zParticles.gameObject.SetActive(false);
				_animator.Play("player_bigFishAlert", -1, 0f);
				_stateManager.ChangeState(PlayerStateManager.StateType.BigFish);
			}
			else {
				_stateManager.ChangeState(PlayerStateManager.StateType.Idle);
			}
		}

		public void ChangeColors() {
			shirtSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Shirt);
			pantsLeftSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Pants);
			pantsRightSprite.color = pantsLeftSprite.color;
			hatSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Hat);
			moustacheLeftSprite.color = PlayerColorConfig.GetRandomColor(PlayerColorConfig.ColorType.Moustache);
			moustacheRightSprite.color = moustacheLeftSprite.color;
			
			// Colors are saved as r, g, b arrays, the layout LoadColors reads back with alpha left
			// at 1.
			Global.Instance.CurrentGameData.playerData.shirtColor = new[] {shirtSprite.color.r, shirtSprite.color.g, shirtSprite.color.b};
			Global.Instance.CurrentGameData.playerData.pantsColor = new[] {pantsLeftSprite.color.r, pantsLeftSprite.color.g, pantsLeftSprite.color.b};
			Global.Instance.CurrentGameData.playerData.hatColor = new[] {hatSprite.color.r, hatSprite.color.g, hatSprite.color.b};
			Global.Instance.CurrentGameData.playerData.moustacheColor = new[] {moustacheLeftSprite.color.r, moustacheLeftSprite.color.g, moustacheLeftSprite.color.b};
		}

		public Animator GetAnimator() {
			return _animator;
		}
	}
}
