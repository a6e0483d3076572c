/*
 * Runs a tile-pairing board game. Tiles of several types sit in a grid inside a one-cell empty
 * border, and two tiles of the same type are removed when a path of empty cells with at most three
 * straight segments joins them. A second click goes through SelectAnimal, which runs the recursive
 * FindTheWay search, draws the shortest path found with DrawTheWay, and hands off to the
 * DestroyAnimal coroutine. matchArray holds tile types (-1 for empty) and listAnimals holds the
 * tile objects; these parallel grids must change together, as SwapAnimal and DestroyAnimal do.
 * After each removal MoveTable shifts tiles for the current mode, reshuffles at the cost of a life
 * while no pair can be joined, and on an empty board grants the time bonus and opens the
 * next-level screen.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class MainController : MonoBehaviour {
	/// <summary>
	/// Tile types that InitAnimal places first, each stored one above its sprite index. Each entry
	/// is removed once used, so a later board gets only what earlier boards left.
	/// </summary>
	public List<int> list_icon_item;
	/// <summary>
	/// Cached copy of the stored hint count; Start, level completion and the hint button keep it
	/// and the PlayerPrefs key in step.
	/// </summary>
	public int count_hint = 0;
	/// <summary>
	/// Seconds allowed for the current board; InitAnimal recomputes it from the board size before
	/// each board.
	/// </summary>
	private float maxTime = 120;
	/// <summary>
	/// Seconds used on this board: Update adds frame time, each match takes one second off, and
	/// reaching maxTime ends the run.
	/// </summary>
	float timeCounting = 0;
	int score = 0;
	public bool isGameStart;
	/// <summary>
	/// Mirror of the lives kept in PlayerPrefs, which is the value the other methods actually read.
	/// </summary>
	int life = 1;
	int currentLevel = 1;
	int maxLevel = 18;
	/// <summary>
	/// DateTime ticks of the previous successful match, 0 until the first one; SelectAnimal
	/// measures the combo window from it.
	/// </summary>
	long lastSuccess;
	/// <summary>
	/// Score multiplier for the next match; it grows with quick consecutive matches.
	/// </summary>
	int bonus;
	/// <summary>
	/// Set at the end of each MoveTable pass and cleared when a hint is shown, so the highlight is
	/// applied once per board state.
	/// </summary>
	bool isHint;
	bool isMute;
	/// <summary>
	/// Starts false and is set after each removal, so the hint button works only after a match, and
	/// once per match.
	/// </summary>
	bool isClickHint;
	/// <summary>
	/// Shift rule applied after each removal; NORMAL shifts nothing. MoveTable advances it on each
	/// completed level.
	/// </summary>
	public GAME_MODE	gameMode;

	public int xDim;
	public int yDim;
	public GameObject pfb_AnimalIcon;
	public Transform animalParent;
	public Transform wayParent;
	/// <summary>
	/// Tile objects indexed [x, y] over (xDim + 2) by (yDim + 2) cells; the outer ring stays null
	/// so paths can run around the board.
	/// </summary>
	public AnimalItemController[,] listAnimals;
	public GameObject [] pfb_ListWay;
	/// <summary>
	/// Tile type per cell, parallel to listAnimals, with -1 for an empty cell. Path search,
	/// shifting and the end-of-board check read this grid, not the objects.
	/// </summary>
	int[,] matchArray;
	public string[] sprAnimalName;
	/// <summary>
	/// The joinable pair that IsNoMoreMove found last; the hint button highlights it.
	/// </summary>
	public List<AnimalItemController> list_item;
	public AnimalItemController animalSelected;
	/// <summary>
	/// Paths from the latest FindTheWay run, with one x list and one y list per path at the same
	/// index. Callers reset both lists before each search.
	/// </summary>
	public List<List<int>> listWayX;
	public List<List<int>> listWayY;
	public UILabel lbl_score_next_level;
	public UILabel lbl_score_gameover;
	public UILabel lbl_count_hint;
	public UILabel lbl_Score;
	public UILabel lbl_Level;
	public UILabel lbl_Life;
	public UITexture spr_FGTimer;
	public UILabel lbl_start;
	public GameObject StartGameBoard;
	public GameObject UI_NextLevel;
	public GameObject UI_GameOver;
	public GameObject UI_Pausegame;
	public GameObject Btn_RewardVideo;
	public GameObject music_on;
	public GameObject music_off;
	public UILabel lbl_SecCounting;

	/// <summary>
	/// Peak size for the reward-button pulse.
	/// </summary>
	Vector3 VecScale = new Vector3(1.2f, 1.2f, 1);
	// Use this for initialization
	void Start () {
        API_WebGame.Instance.PUT_LOG("PLAY GAME", LOG_TYPE.TRACKING);
        // Rewarded-video results come back through OnRewardUnityCallback.
        SingletonObject<AdsManager>.instance.SetCallbackUnityAds(OnRewardUnityCallback);
		// The stored music setting defaults to 1, meaning sound on; 0 mutes both the sound and
		// music channels.
		if (PlayerPrefs.GetInt ("music", 1) == 0) {
			isMute = true;
			SoundManager.Instance.sound.mute = true;
			SoundManager.Instance.music.mute = true;
			music_on.SetActive (false);
		} else {
			isMute = false;
			SoundManager.Instance.sound.mute = false;
			SoundManager.Instance.music.mute = false;
			music_on.SetActive (true);
		}
		// On first launch the player gets five hints.
		if (!PlayerPrefs.HasKey("count_hint")) {
			PlayerPrefs.SetInt ("count_hint", 5);
		}
		count_hint = PlayerPrefs.GetInt ("count_hint");
		lbl_count_hint.text = PlayerPrefs.GetInt ("count_hint") + "";


		// Starts an endless pulse on the reward-video button.
		ScaleGameObject (Btn_RewardVideo, false);

        ShowMessageStart(false);
		// The board is built while isGameStart is still false, so the Update timer and tile clicks
		// stay idle until the start button is pressed.
		InitAnimal ();
	}

	//làm nhấp nháy nút watch video
	void ScaleGameObject(GameObject target, bool scale) {
		// The flag flips on each call, so the target grows to VecScale and shrinks back to normal
		// size, one second each. Each finished tween starts the next one, so the loop never ends.
		scale = !scale;
		if (scale) {
			target.transform.DOScale (VecScale, 1f).OnComplete (() => {
				ScaleGameObject(target, scale);
			});
		} else {
			target.transform.DOScale (Vector3.one, 1f).OnComplete (() => {
				ScaleGameObject(target, scale);
			});
		}
	}

	// sáng mờ chữ start
	void ShowMessageStart(bool isOne) {
		// Alternates the start label's alpha between 1 and 0.5 every second; the first call, with
		// false, fades toward 0.5.
		float alpha = 1;
		if (!isOne) {
			alpha = 0.5f;
		}
		DOTween.ToAlpha (() => lbl_start.color, X => lbl_start.color = X, alpha, 1f).OnComplete (() => {
			ShowMessageStart(!isOne);
		});
	}

	//bắt đầu game
	public void OnStartGameClicked() {
		StartGameBoard.SetActive (false);
		timeCounting = 0;
		score = 0;
		// The first round ever starts with five lives; later rounds reuse the stored count, since
		// lives persist between sessions.
		if (!PlayerPrefs.HasKey ("life")) {
			PlayerPrefs.SetInt ("life", 5);
		}
		life = PlayerPrefs.GetInt ("life");
		currentLevel = 1;
		// Resets the combo multiplier for the new run.
		bonus = 1;
		isGameStart = true;
		UpdateInfo ();
	}

	private void UpdateInfo() {
		// Life and hint labels are read from PlayerPrefs rather than from the fields, so the
		// player sees the stored values.
		lbl_Life.text = PlayerPrefs.GetInt ("life") + "";
		lbl_Level.text = currentLevel + " / " + maxLevel;
		lbl_count_hint.text = PlayerPrefs.GetInt ("count_hint") + "";
		ScoreAnimation ();

    }
	// Update is called once per frame
	void Update () {
		//Kiem tra tinh trang den gio
		if (isGameStart) {
			timeCounting += Time.deltaTime;
			// The timer bar drains from 1 to 0; for example, 50 of 100 seconds used leaves 0.5.
			spr_FGTimer.fillAmount = 1 - (timeCounting / maxTime);
            // On time-out the run ends: the tile objects are destroyed, the score is written to
            // the high-score key, RePostScoreMode is called and the game-over screen opens.
            if (timeCounting >= maxTime) {
                API_WebGame.Instance.PUT_LOG("LEVEL_FAIL_TIME", LOG_TYPE.TRACKING);

                SingletonObject<AdsManager>.instance.ShowPopupStartApp();
                timeCounting = 0;
                isGameStart = false;
                NGUITools.DestroyChildren(animalParent);
				lbl_score_gameover.text = "Score: " + score;
				PlayerPrefs.SetInt ("HightScore", score);
				LDManager.Instance.RePostScoreMode ();
				UI_GameOver.SetActive (true);
				SoundManager.Instance.music.loop = false;
				SoundManager.Instance.PlayMusic (4);
				Debug.Log ("Update");
			}
		}
	}

	//khoi tao danh sách phần tử
	void InitAnimal () {
		SoundManager.Instance.music.loop = true;
		SoundManager.Instance.PlayMusic (6);
		// Levels 1 to 9 use a 10 by 8 board and later levels a 14 by 8 board. Both sizes have an
		// even cell count, so the pairing loop below always empties listPos.
		if (currentLevel < 10) {
			xDim = 10;
			yDim = 8;
		} else {
			xDim = 14;
			yDim = 8;
		}
		// Time limit is 2.5 seconds per pair, e.g. a 10x8 board has 40 pairs, giving 100 seconds.
		maxTime = (xDim * yDim) / 2 * 2.5f;
		// Both grids get one extra cell on every side, so 10 by 8 becomes 12 by 10. That border
		// stays -1, which lets paths travel around the outside of the board.
		listAnimals = new AnimalItemController[xDim + 2, yDim + 2];
		matchArray = new int[xDim + 2, yDim + 2];
		// Every interior cell, from 1..xDim by 1..yDim, starts as a free slot for random
		// placement.
		List<int[]> listPos = new List<int[]> ();
		for (int i = 1; i <= xDim; i++) {
			for (int j = 1; j <= yDim; j++) {
				listPos.Add (new int[2] {i, j});
			}
		}

		for (int i = 0; i < xDim + 2; i++) {
			for (int j = 0; j < yDim + 2; j++) {
				matchArray [i, j] = -1;
			}
		}
		bool isEnd = false;
		while (!isEnd) {
			// Each pass places two tiles of one type at random free cells, so types are always
			// placed in pairs. Preset types come from list_icon_item first; their stored values
			// are one above the sprite index, hence the - 1.
			if (list_icon_item.Count > 0) {
				int index_list_icon_item = UnityEngine.Random.Range (0, list_icon_item.Count);
				for (int i = 0; i < 2; i++) {
					int index = UnityEngine.Random.Range (0, listPos.Count);
					CreateAnimal (listPos [index] [0], listPos [index] [1], list_icon_item [index_list_icon_item] - 1);
					matchArray [listPos [index] [0], listPos [index] [1]] = list_icon_item [index_list_icon_item] - 1;
					listPos.RemoveAt (index);
				}

				list_icon_item.RemoveAt (index_list_icon_item);
			} else {
				//type
				int type = UnityEngine.Random.Range (0, 18);
				// Once the preset list is empty, a random type from 0 to 17 is used, since
				// Random.Range with int arguments excludes the upper bound.
				for (int i = 0; i < 2; i++) {
					int index = UnityEngine.Random.Range (0, listPos.Count);

					CreateAnimal (listPos [index] [0], listPos [index] [1], type);
					matchArray [listPos [index] [0], listPos [index] [1]] = type;
					listPos.RemoveAt (index);
				}
			}


			

			if (listPos.Count == 0)
				isEnd = true;
		}
        

        // On a full board no tile can shift, so this call mainly checks for a joinable pair and
        // reshuffles a dead board.
        StartCoroutine(MoveTable());
	}
	//khởi tạo item 
	void CreateAnimal(int x, int y, int type) {
		// Creates a tile under animalParent, places it at its cell's screen position and records
		// it in listAnimals; the caller writes matchArray separately.
		GameObject animalItem = Instantiate(pfb_AnimalIcon, animalParent);
		animalItem.transform.localPosition = GetPositionAnimal(x, y);
		AnimalItemController control = animalItem.GetComponent<AnimalItemController> ();
		listAnimals [x, y] = control;
		Debug.Log (type);
		// type indexes sprAnimalName directly, so it must be below that array's length.
		control.spr_Animal.spriteName = sprAnimalName [type];
		control.xPos = x;
		control.yPos = y;
		control.mainController = this;
		control.animalType = type;
	}
	/// <summary>
	/// Logs matchArray with one x column per text line, border included, to help inspect the grid.
	/// </summary>
	void PrintArrayMatch () {
		string s = string.Empty;
		for (int i = 0; i < xDim + 2; i++) {
			for (int x = 0; x < yDim + 2; x++) {
				s += matchArray [i, x] + " ";
			}
			s += "\n";
		}
		Debug.Log (s);
	}

	//Hàm xử lý khi chọn phần tử 
	public void SelectAnimal(AnimalItemController animal) {
		// Clicks are ignored unless a round is running. The first click stores and highlights a
		// tile. The second click either tries to join the two or rejects them, and in every case
		// animalSelected is cleared so the next click starts a new pair.
		if (!isGameStart)
			return;
		if (animalSelected == null) {
			SoundManager.Instance.PlaySFX (0);
			animalSelected = animal;
			animalSelected.spr_Selected.enabled = true;
		} else {
			//phần tử minh chọn và trước đó, và loại của chúng giống nhau thì mới kiểm tra tiếp
			if (animal != animalSelected && animal.animalType == animalSelected.animalType) {
				listWayX = new List<List<int>> ();
				listWayY = new List<List<int>> ();
				//phần tử được chọn có hiệu ứng
				animal.spr_Selected.enabled = true;
				// The search starts with the first tile's cell as the only path entry and marked
				// cell, no direction and zero turns. With isShortest left true, it collects every
				// path of up to three segments.
				FindTheWay (animalSelected, animal, new List<int>() { animalSelected.xPos }, new List<int>() { animalSelected.yPos }, new List<string>() { animalSelected.xPos +"x"+animalSelected.yPos  }, CURRENT_WAY.NULL, 0);
				//listWayX.Count: xác định tìm thấy, ngược lại thì ko tìm thấy
				if (listWayX.Count == 0) {
					SoundManager.Instance.PlaySFX (2);
					Debug.Log ("Way not found");
					animalSelected.spr_Selected.enabled = false;
					animal.spr_Selected.enabled = false;
				} else {
					SoundManager.Instance.PlaySFX (1);
					// Picks the path with the fewest cells; among equal lengths, the first one
					// found is kept.
					int index_min = 0;
					
					for (int i = 1; i < listWayX.Count; i++) {
						if (listWayX [i].Count < listWayX [index_min].Count) {
							index_min = i;
						}
					}
					// A tick is 100 ns, so 20,000,000 ticks is two seconds. A match within two
					// seconds of the previous one raises bonus, so matches one second apart score
					// 10, 20, then 30; a slower match resets bonus to 1.
					if (lastSuccess == 0) {
						lastSuccess = DateTime.Now.Ticks;
					} else {
						long curTime = DateTime.Now.Ticks;
						if (curTime - lastSuccess < 20000000)
							bonus++;
						else
							bonus = 1;
						lastSuccess = curTime;
					}
					DrawTheWay (listWayX [index_min], listWayY [index_min], animalSelected, animal);
				}
			} else {
				SoundManager.Instance.PlaySFX (2);
				Debug.Log ("Wrong type or the same animal");
				animalSelected.spr_Selected.enabled = false;
			}
			animalSelected = null;
		}
	}
	//xWay List tat ca cac ngang
	//xPos toa do X
	//Tìm đường đi trong 4 trường hợp trái, phải, trên ,dưới. 
	public bool FindTheWay(AnimalItemController animal1, AnimalItemController animal2, List<int> xWay, List<int> yWay, List<string> markWay, CURRENT_WAY currentWay, int currentTurn, bool isShortest = true) {
		// Depth-first search from the last cell in xWay/yWay toward animal2, trying right, left,
		// up and down in that order. Each change of direction raises currentTurn, and the first
		// step counts as one. A fourth segment therefore reaches 4 and is cut off, which allows at
		// most two bends. Complete paths are copied into listWayX/listWayY; callers ignore the
		// boolean result.
		if (currentTurn > 3)
			return false;

		// The path is copied with GetRange because the search keeps changing xWay and yWay as it
		// backtracks.
		if (xWay [xWay.Count - 1] == animal2.xPos && yWay [yWay.Count - 1] == animal2.yPos) {
			listWayX.Add (xWay.GetRange(0, xWay.Count));
			listWayY.Add (yWay.GetRange(0, yWay.Count));
			return true;
		}
		int curX = xWay [xWay.Count - 1];
		int curY = yWay [yWay.Count - 1];
		//kiem tra huong sang phai
			//đẩy X lên 1, di chuyển sang phải.
			if (curX + 1 < xDim + 2) {
				// A step stays inside the bordered grid and may enter only an empty cell or the
				// target cell. markWay holds the cells on the current path so none is visited
				// twice, and each step is undone after its recursive call.
				if (matchArray [curX + 1, curY] == -1 || (curX + 1 == animal2.xPos && curY == animal2.yPos)) {
					if (!markWay.Contains (curX + 1 + "x" + curY)) {
						markWay.Add (curX + 1 + "x" + curY);
						xWay.Add (curX + 1);
						yWay.Add (curY);
						if (currentWay == CURRENT_WAY.RIGHT) {
							FindTheWay(animal1, animal2, xWay, yWay, markWay, currentWay, currentTurn, isShortest);
						} else {
							FindTheWay(animal1, animal2, xWay, yWay, markWay, CURRENT_WAY.RIGHT, currentTurn + 1, isShortest);
						}
						//xóa phần tử cuối cùng của mảng.
						xWay.RemoveAt (xWay.Count - 1);
						yWay.RemoveAt (yWay.Count - 1);
						markWay.Remove (curX + 1 + "x" + curY);
					}
				}
			}
		// In first-found mode (isShortest false), no further directions are tried once any path is
		// recorded, which keeps the all-pairs check in IsNoMoreMove cheaper.
		if (!isShortest && listWayX.Count > 0)
			return true;
			//kiem tra huong sang trai
			if (curX - 1 > -1) {
				if (matchArray [curX - 1, curY] == -1 || (curX - 1 == animal2.xPos && curY == animal2.yPos)) {
					if (!markWay.Contains (curX - 1 + "x" + curY)) {
						markWay.Add (curX - 1 + "x" + curY);
						xWay.Add (curX - 1);
						yWay.Add (curY);
						if (currentWay == CURRENT_WAY.LEFT) {
							FindTheWay(animal1, animal2, xWay, yWay, markWay, currentWay, currentTurn, true);
						} else {
							FindTheWay(animal1, animal2, xWay, yWay, markWay, CURRENT_WAY.LEFT, currentTurn + 1, isShortest);
						}
						xWay.RemoveAt (xWay.Count - 1);
						yWay.RemoveAt (yWay.Count - 1);
						markWay.Remove (curX - 1 + "x" + curY);
					}
				}
			}
		if (!isShortest && listWayX.Count > 0)
			return true;
			//kiem tra huong len tren
			if (curY + 1 < yDim + 2) {
				if (matchArray [curX, curY + 1] == -1 || (curX == animal2.xPos && curY + 1 == animal2.yPos)) {
					if (!markWay.Contains (curX + "x" + (curY + 1))) {
						markWay.Add (curX + "x" + (curY + 1));
						xWay.Add (curX);
						yWay.Add (curY + 1);
						if (currentWay == CURRENT_WAY.UP) {
							FindTheWay (animal1, animal2, xWay, yWay, markWay, currentWay, currentTurn, isShortest);
						} else {
							FindTheWay (animal1, animal2, xWay, yWay, markWay, CURRENT_WAY.UP, currentTurn + 1, isShortest);
						}
						xWay.RemoveAt (xWay.Count - 1);
						yWay.RemoveAt (yWay.Count - 1);
						markWay.Remove (curX + "x" + (curY + 1));
					}
				}
			}
		if (!isShortest && listWayX.Count > 0)
			return true;
			//kiem tra huong xuong duoi
			if (curY - 1 > -1) {
				if (matchArray [curX, curY - 1] == -1 || (curX == animal2.xPos && curY - 1 == animal2.yPos)) {
					if (!markWay.Contains (curX + "x" + (curY - 1))) {
						markWay.Add (curX + "x" + (curY - 1));
						xWay.Add (curX);
						yWay.Add (curY - 1);
						if (currentWay == CURRENT_WAY.DOWN) {
							FindTheWay (animal1, animal2, xWay, yWay, markWay, currentWay, currentTurn, isShortest);
						} else {
							FindTheWay (animal1, animal2, xWay, yWay, markWay, CURRENT_WAY.DOWN, currentTurn + 1, isShortest);
						}
						xWay.RemoveAt (xWay.Count - 1);
						yWay.RemoveAt (yWay.Count - 1);
						markWay.Remove (curX + "x" + (curY - 1));
					}
				}
			}
		return false;
	}

	//Ve duong di
	void DrawTheWay(List<int> xWay, List<int> yWay, AnimalItemController animal1, AnimalItemController animal2) {
		// Places one line piece on each path cell between the tiles; the endpoints get none. The
		// piece is chosen by where the previous and next cells lie, and since y grows downward on
		// screen, a smaller y is above. WAY_LINE.COUNT means no piece yet, and the piece kind
		// indexes pfb_ListWay, so that array must follow the WAY_LINE order.
		WAY_LINE currentWayLine = WAY_LINE.COUNT;
		for (int i = 1; i < xWay.Count - 1; i++) {
			//Tao thanh phan di chuyen theo hinh thang
			if ((xWay [i - 1] < xWay[i] && xWay[i + 1] > xWay[i])
				|| (xWay [i - 1] > xWay[i] && xWay[i + 1] < xWay[i])) {
				// A straight run that follows a corner uses the variant tied to that corner: after
				// BOT_TO_RIGHT, for example, horizontal cells become HORIZONTAL_TOP, and later
				// straight cells repeat that choice.
				if (currentWayLine == WAY_LINE.COUNT || currentWayLine == WAY_LINE.HORIZONTAL) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.HORIZONTAL);
					currentWayLine = WAY_LINE.HORIZONTAL;
				} else if (currentWayLine == WAY_LINE.BOT_TO_RIGHT || currentWayLine == WAY_LINE.BOT_TO_LEFT || currentWayLine == WAY_LINE.HORIZONTAL_TOP) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.HORIZONTAL_TOP);
					currentWayLine = WAY_LINE.HORIZONTAL_TOP;
				} else if (currentWayLine == WAY_LINE.LEFT_TO_TOP || currentWayLine == WAY_LINE.RIGHT_TO_TOP || currentWayLine == WAY_LINE.HORIZONTAL_BOT) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.HORIZONTAL_BOT);
					currentWayLine = WAY_LINE.HORIZONTAL_BOT;
				}
			}
			//Tao thanh phan di chuyen theo chieu doc
			else if ((yWay [i - 1] < yWay[i] && yWay[i + 1] > yWay[i])
				|| (yWay [i - 1] > yWay[i] && yWay[i + 1] < yWay[i])) {
				if (currentWayLine == WAY_LINE.COUNT || currentWayLine == WAY_LINE.VERTICAL) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.VERTICAL);
					currentWayLine = WAY_LINE.VERTICAL;
				} else if (currentWayLine == WAY_LINE.BOT_TO_RIGHT || currentWayLine == WAY_LINE.RIGHT_TO_TOP || currentWayLine == WAY_LINE.VERTICAL_LEFT) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.VERTICAL_LEFT);
					currentWayLine = WAY_LINE.VERTICAL_LEFT;
				} else if (currentWayLine == WAY_LINE.LEFT_TO_TOP || currentWayLine == WAY_LINE.BOT_TO_LEFT || currentWayLine == WAY_LINE.VERTICAL_RIGHT) {
					CreateWay (xWay [i], yWay [i], WAY_LINE.VERTICAL_RIGHT);
					currentWayLine = WAY_LINE.VERTICAL_RIGHT;
				}
			}
			//Tao thanh phan tu di chuyen   
			else if ((xWay [i - 1] < xWay[i] && yWay[i + 1] < yWay[i])
				|| (xWay [i + 1] < xWay[i] && yWay[i - 1] < yWay[i])) {
				// Corner pieces: LEFT_TO_TOP is used when one neighbour is to the left and the
				// other is above, in either path order. The next three branches cover the other
				// combinations.
				CreateWay (xWay [i], yWay [i], WAY_LINE.LEFT_TO_TOP);
				currentWayLine = WAY_LINE.LEFT_TO_TOP;
			} else if ((xWay [i - 1] > xWay[i] && yWay[i + 1] < yWay[i])
				|| (xWay [i + 1] > xWay[i] && yWay[i - 1] < yWay[i])) {
				CreateWay (xWay [i], yWay [i], WAY_LINE.RIGHT_TO_TOP);
				currentWayLine = WAY_LINE.RIGHT_TO_TOP;
			} else if ((xWay [i - 1] < xWay[i] && yWay[i + 1] > yWay[i])
				|| (xWay [i + 1] < xWay[i] && yWay[i - 1] > yWay[i])) {
				CreateWay (xWay [i], yWay [i], WAY_LINE.BOT_TO_LEFT);
				currentWayLine = WAY_LINE.BOT_TO_LEFT;
			} else if ((xWay [i - 1] > xWay[i] && yWay[i + 1] > yWay[i])
				|| (xWay [i + 1] > xWay[i] && yWay[i - 1] > yWay[i])) {
				CreateWay (xWay [i], yWay [i], WAY_LINE.BOT_TO_RIGHT);
				currentWayLine = WAY_LINE.BOT_TO_RIGHT;
			}
		}
		// Removal starts only after the path pieces exist, so they stay visible during the
		// coroutine's pause.
		StartCoroutine (DestroyAnimal (animal1, animal2));
	}
	//Tao hình tuong ung neu mình chon thấy dc duong đi, bên ngoài
	void CreateWay(int x, int y, WAY_LINE type) {
		GameObject wayItem = Instantiate(pfb_ListWay[(int) type], wayParent);
		wayItem.transform.localPosition = GetPositionAnimal (x, y);
	}
	//xóa 2 phần tử
	IEnumerator DestroyAnimal(AnimalItemController animal1, AnimalItemController animal2) {
		// Scores the match and updates the labels at once, and also gives one second back; a bonus
		// of 3, for example, adds 30 points. After a 0.3 second pause it empties both cells,
		// destroys the tiles and starts MoveTable.
		score += (10 * bonus);
		//đi được, bị trừ 1s
		timeCounting--;
		if(timeCounting < 0){
			timeCounting = 0;
		}
		UpdateInfo ();
		yield return new WaitForSeconds (0.3f);
		//clear đường đi.
		NGUITools.DestroyChildren (wayParent);
		// Grid cells are cleared only after the wait, so during the pause the two tiles still
		// block other paths.
		matchArray [animal1.xPos, animal1.yPos] =  -1;
		matchArray[animal2.xPos, animal2.yPos] =  -1;
		listAnimals [animal1.xPos, animal1.yPos] = null;
		listAnimals [animal2.xPos, animal2.yPos] = null;
		Destroy (animal1.gameObject);
		Destroy (animal2.gameObject);
		StartCoroutine (MoveTable ());
		// Enables the hint button again.
		isClickHint = true;
	}

	//Kiem tra xem cac phan tu con lai co the chon them dc ko?
	//isFinish : chon het
	bool IsNoMoreMove(out bool isFinish, out List<AnimalItemController> list2Animal) {
		list2Animal = new List<AnimalItemController> ();
		List<AnimalItemController> listTotalAnimal = new List<AnimalItemController> ();
		// The scan reaches the last border row and column, but those cells hold -1, so only
		// interior tiles are collected.
		for (int i = 1; i < xDim + 2; i++) {
			for (int j = 1; j < yDim + 2; j++) {
				if (matchArray [i, j] != -1) {
					listTotalAnimal.Add (listAnimals [i, j]);
				}
			}
		}
		if (listTotalAnimal.Count == 0) {
			isFinish = true;
		} else {
			isFinish = false;
		}
		// Every pair of remaining tiles with the same type is tried, so the cost grows with the
		// square of the tile count.
		for (int i = 0; i < listTotalAnimal.Count - 1; i++) {
			for (int j = i + 1; j < listTotalAnimal.Count; j++) {
				//cac phn tu o day la phan lap lai
				if (listTotalAnimal [i].animalType == listTotalAnimal [j].animalType) {
					
					listWayX = new List<List<int>> ();
					listWayY = new List<List<int>> ();
					FindTheWay (listTotalAnimal [i], listTotalAnimal [j], new List<int>() { listTotalAnimal [i].xPos }, new List<int>() { listTotalAnimal [i].yPos }, new List<string>() { listTotalAnimal [i].xPos +"x"+listTotalAnimal [i].yPos }, CURRENT_WAY.NULL, 0, false);
					if (listWayX.Count != 0) {
						list2Animal.Add(listTotalAnimal [i]);
						list2Animal.Add(listTotalAnimal [j]);
						return false;
					}
				}
			}
		}
		return true;
	}
	//Lay vi tri cac phan tu trong table
	public Vector3 GetPositionAnimal(int x, int y) {
		// Centres the grid on its parent, with cells 81 units wide and 97 high. For xDim 10 the
		// offset is 5.5, so x 1 sits at -364.5 and x 10 at 364.5. The y value is negated so row 1
		// is at the top: with yDim 8, y 1 gives 339.5.
		return new Vector3 ((x - (xDim % 2 == 0 ? xDim + 1 : xDim) / 2f) * 81, (-y + (yDim % 2 == 0 ? yDim + 1 : yDim) / 2f) * 97);

	}

	/// <summary>
	/// In any mode other than NORMAL, tiles shift one step every 0.3 seconds until MoveStep reports
	/// no movement. The board is then checked for a joinable pair, and list_item receives the pair
	/// the hint button uses.
	/// </summary>
	IEnumerator MoveTable () {
		if (gameMode != GAME_MODE.NORMAL) {
			bool isMove = true;
			while (isMove) {
				isMove = MoveStep ();
				yield return new WaitForSeconds (0.3f);
			}
		}
		bool isFinish = false;
		bool isNoMove = IsNoMoreMove (out isFinish, out list_item);
		// Keeps reshuffling until a pair is joinable or the game is over; each reshuffle costs a life.
		while (isNoMove && !isFinish && !UI_GameOver.activeSelf) {
			MixingTable ();
			yield return new WaitForSeconds (0.4f);
			isNoMove = IsNoMoreMove (out isFinish, out list_item);
		}

		// Re-arms the hint highlight for the new board state.
		isHint = true;
		if (isFinish) {
            API_WebGame.Instance.PUT_LOG("LEVEL_COMPLETE", LOG_TYPE.TRACKING);

            SoundManager.Instance.music.loop = false;
            SoundManager.Instance.PlayMusic (3);
            SingletonObject<AdsManager>.instance.ShowInterstitial();
			isGameStart = false;
			// Time bonus is the whole seconds left times 10: with maxTime 100 and 37.6 seconds
			// used, it is (100 - 37) * 10 = 630.
			score += (((int)maxTime - (int) timeCounting) * 10);
			currentLevel++;
			// Completing a level adds one life and two hints in PlayerPrefs.
			life = PlayerPrefs.GetInt ("life") + 1;
			PlayerPrefs.SetInt ("life", life);
			count_hint = PlayerPrefs.GetInt ("count_hint") + 2;
			PlayerPrefs.SetInt ("count_hint", count_hint);
			DOTween.To(() => spr_FGTimer.fillAmount, X => spr_FGTimer.fillAmount = X, 0, 0.2f);
			UpdateInfo ();
			timeCounting = 0;
			// Maps the new level to a GAME_MODE value by position: levels 2 to 9 give 1 to 8,
			// level 10 gives 0 and level 18 gives 8. The cast depends on the enum's declared
			// order.
			gameMode = (GAME_MODE) (currentLevel - 1 - (currentLevel > 9 ? 9 : 0));
			lbl_score_next_level.text = "Score: " + score;
			PlayerPrefs.SetInt ("HightScore", score);
			LDManager.Instance.RePostScoreMode ();
			UI_NextLevel.SetActive (true);
		}
	}

	//SAP BAN
	bool MoveStep () {
		// Moves each tile that has an empty neighbour in the mode's direction by one cell.
		// Scanning starts from the far end, so a whole column or row slides one step per call.
		// Returns true when anything moved, so MoveTable calls it again.
		bool canMove = false;
		//top ->bot
		if (gameMode == GAME_MODE.TOP_TO_BOT) {
			for (int i = 1; i < xDim + 2; i++) {
				for (int j = yDim; j > 0; j--) {
					// For example, with a tile at (3, 4) and (3, 5) empty, the swap at j 5 moves
					// the tile down to y 5. Row 0 is border and always -1, so nothing moves in
					// from outside.
					if (matchArray [i, j] == -1 && matchArray[i, j - 1] != -1) {
						SwapAnimal (i, j, i, j - 1);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.BOT_TO_TOP) {
			//bot->top
			for (int i = 1; i < xDim + 2; i++) {
				for (int j = 1; j < yDim + 1; j++) {
					if (matchArray [i, j] == -1 && matchArray[i, j + 1] != -1) {
						SwapAnimal (i, j, i, j + 1);
						canMove = true;
					}
				}
			}	
		} else if (gameMode == GAME_MODE.LEFT_TO_RIGHT) {
			//left ->right
			for (int i = 1; i < yDim + 2; i++) {
				for (int j = xDim; j > 0; j--) {
					if (matchArray [j, i] == -1 && matchArray [j - 1, i] != -1) {
						SwapAnimal (j, i, j - 1, i);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.RIGHT_TO_LEFT) {
			//right ->left
			for (int i = 1; i < yDim + 2; i++) {
				for (int j = 1; j < xDim + 1; j++) {
					if (matchArray [j, i] == -1 && matchArray [j + 1, i] != -1) {
						SwapAnimal (j, i, j + 1, i);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.TOP_BOT_TO_CENTER) {
			//bot,top to middle
			int centerY = yDim / 2;
			// centerY is yDim / 2, which is 4 on an 8-row board. The first loop pulls rows above
			// it down toward that row, and the second pulls rows below it up.
			for (int i = 1; i < xDim + 2; i++) {
				for (int j = centerY; j > 1; j--) {
					if (matchArray [i, j] == -1 && matchArray[i, j - 1] != -1) {
						SwapAnimal (i, j, i, j - 1);
						canMove = true;
					}
				}
			}
			for (int i = 1; i < xDim + 2; i++) {
				for (int j = centerY; j < yDim + 1; j++) {
					if (matchArray [i, j] == -1 && matchArray[i, j + 1] != -1) {
						SwapAnimal (i, j, i, j + 1);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.LEFT_RIGHT_TO_CENTER) {
			//left, right to middle
			int centerX = xDim / 2;
			// The first loop pulls tiles left of centerX to the right, and the second pulls tiles
			// from centerX onward to the left.
			for (int i = 1; i < yDim + 2; i++) {
				for (int j = centerX - 1; j > 1; j--) {
					if (matchArray [j, i] == -1 && matchArray [j - 1, i] != -1) {
						SwapAnimal (j, i, j - 1, i);
						canMove = true;
					}
				}
			}
			for (int i = 1; i < yDim + 2; i++) {
				for (int j = centerX; j < xDim + 1; j++) {
					if (matchArray [j, i] == -1 && matchArray [j + 1, i] != -1) {
						SwapAnimal (j, i, j + 1, i);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.ODD_LEFT_TO_RIGHT_EVEN_RIGHT_TO_LEFT) {
			//odd: left->right, even: right->left
			for (int i = 1; i < yDim + 2; i += 2) {
				// Odd rows slide right and even rows slide left; stepping by 2 selects the rows.
				for (int j = xDim; j > 0; j--) {
					if (matchArray [j, i] == -1 && matchArray [j - 1, i] != -1) {
						SwapAnimal (j, i, j - 1, i);
						canMove = true;
					}
				}
			}
			for (int i = 2; i < yDim + 2; i += 2) {
				for (int j = 1; j < xDim + 1; j++) {
					if (matchArray [j, i] == -1 && matchArray [j + 1, i] != -1) {
						SwapAnimal (j, i, j + 1, i);
						canMove = true;
					}
				}
			}
		} else if (gameMode == GAME_MODE.ODD_TOP_TO_BOT_EVEN_BOT_TO_TOP) {
			//odd: top->bot, even: bot->top
			for (int i = 1; i < xDim + 2; i += 2) {
				// Odd columns slide down and even columns slide up.
				for (int j = yDim; j > 0; j--) {
					if (matchArray [i, j] == -1 && matchArray[i, j - 1] != -1) {
						SwapAnimal (i, j, i, j - 1);
						canMove = true;
					}
				}
			}
			for (int i = 2; i < xDim + 2; i += 2) {
				for (int j = 1; j < yDim + 1; j++) {
					if (matchArray [i, j] == -1 && matchArray[i, j + 1] != -1) {
						SwapAnimal (i, j, i, j + 1);
						canMove = true;
					}
				}
			}
		}
		return canMove;
	}

	/// <summary>
	/// Exchanges two cells in both grids at once, which also moves a tile into an empty cell when
	/// the other side is null and -1. Each non-null tile is then sent to its new cell with MoveTo.
	/// </summary>
	void SwapAnimal(int x1, int y1, int x2, int y2) {
		AnimalItemController temp = listAnimals [x1, y1];
		listAnimals [x1, y1] = listAnimals [x2, y2];
		listAnimals [x2, y2] = temp;

		int tempType = matchArray [x1, y1];
		matchArray [x1, y1] = matchArray [x2, y2];
		matchArray [x2, y2] = tempType;

		if (listAnimals [x1, y1] != null) {
			listAnimals [x1, y1].MoveTo (x1, y1);
		}

		if (listAnimals [x2, y2] != null) {
			listAnimals [x2, y2].MoveTo (x2, y2);
		}
	}

	/// <summary>
	/// Counts the score label from the number it shows up to score over 0.2 seconds. The label text
	/// must parse as a number, and SetTarget ties the tween to the label so the Kill below can find
	/// it.
	/// </summary>
	void ScoreAnimation() {
		// Stops the previous score count-up, if still running, before starting this one.
		DOTween.Kill (lbl_Score);
		double curScore = double.Parse(lbl_Score.text);
		
		DOTween.To (() => curScore, X => curScore = X, score, 0.2f).SetTarget (lbl_Score).OnUpdate (() => {
			lbl_Score.text = (int)curScore + "";
		});
	}

    //Mixing
    void MixingTable()
    {
		// With no stored lives left, the run ends as it does on time-out and nothing is shuffled;
		// otherwise each shuffle costs one life.
		if (PlayerPrefs.GetInt("life") < 1)
        {
            API_WebGame.Instance.PUT_LOG("LEVEL_FAIL_LIFE", LOG_TYPE.TRACKING);

            SingletonObject<AdsManager>.instance.ShowPopupStartApp();
            timeCounting = 0;
            isGameStart = false;
            NGUITools.DestroyChildren(animalParent);
            lbl_score_gameover.text = "Score: " + score;
            PlayerPrefs.SetInt("HightScore", score);
            LDManager.Instance.RePostScoreMode();
            UI_GameOver.SetActive(true);
            SoundManager.Instance.music.loop = false;
            SoundManager.Instance.PlayMusic(4);
            return;
        }
        SoundManager.Instance.PlaySFX(5);
		life = PlayerPrefs.GetInt ("life") - 1;
		PlayerPrefs.SetInt ("life", life);
		lbl_Life.text = PlayerPrefs.GetInt ("life") + "";
		List<AnimalItemController> listTotalAnimal = new List<AnimalItemController> ();
		for (int i = 1; i < xDim + 2; i++) {
			for (int j = 1; j < yDim + 2; j++) {
				if (matchArray [i, j] != -1) {
					listTotalAnimal.Add (listAnimals [i, j]);
				}
			}
		}
		// Swaps each remaining tile with a random one. Types move with their tiles, so every type
		// keeps its count and pairs stay complete.
		for (int i = 0; i < listTotalAnimal.Count; i++) {
			int j = UnityEngine.Random.Range (0, listTotalAnimal.Count);
			if (j != i) {
				SwapAnimal (listTotalAnimal [i].xPos, listTotalAnimal [i].yPos, listTotalAnimal [j].xPos, listTotalAnimal [j].yPos);
			}
		}
	}
	//item_hint
	public void Btn_Hint_Item_Click () {
		Debug.Log (PlayerPrefs.GetInt ("count_hint"));
		// A hint needs a stored count above zero and a match since the last use. The count is
		// spent whenever isClickHint allows, but the pair is marked only while isHint is still
		// set.
		if (PlayerPrefs.GetInt ("count_hint") > 0) {
			if (isClickHint) {
				isClickHint = false;
				count_hint--;
				PlayerPrefs.SetInt ("count_hint", count_hint);
				lbl_count_hint.text = PlayerPrefs.GetInt ("count_hint") + "";
				if (isHint) {
					isHint = false;
					// list_item holds the pair found by the latest IsNoMoreMove run.
					list_item [0].spr_Hint.enabled = true;
					list_item [1].spr_Hint.enabled = true;
				}
			}
		}
		else {
			SoundManager.Instance.PlaySFX(2);
		}
	}

	/// <summary>
	/// Builds the next board; currentLevel and gameMode were already advanced when the previous
	/// board was cleared.
	/// </summary>
	public void Btn_Next_Level() {
		isGameStart = true;
		UI_NextLevel.SetActive (false);
		InitAnimal ();
	}

	/// <summary>
	/// Restarts after a loss without resetting currentLevel, gameMode or bonus, so the new board
	/// uses the level reached. score is zeroed after InitAnimal, and the label counts down to 0.
	/// </summary>
	public void Btn_RePlay() {
		UI_GameOver.SetActive (false);
		isGameStart = true;
		InitAnimal ();
		score = 0;
		UpdateInfo ();
	}

	/// <summary>
	/// A time scale of 0 freezes the Update timer, since Time.deltaTime becomes 0, and holds the
	/// coroutines' WaitForSeconds waits until Resume sets it back to 1.
	/// </summary>
	public void PauseGame() {
		UI_Pausegame.SetActive (true);
		Time.timeScale = 0;
	}

	public void Resume() {
		UI_Pausegame.SetActive (false);
		Time.timeScale = 1;
	}

	/// <summary>
	/// Toggles both audio channels and saves the choice under the key that Start reads.
	/// </summary>
	public void MusicOnOff() {
		isMute = !isMute;
		if (isMute) {
			PlayerPrefs.SetInt ("music", 0);
			SoundManager.Instance.sound.mute = true;
			SoundManager.Instance.music.mute = true;
			music_on.SetActive (false);
		} else {
			PlayerPrefs.SetInt ("music", 1);
			SoundManager.Instance.sound.mute = false;
			SoundManager.Instance.music.mute = false;
			music_on.SetActive (true);
		}
	}
	//gui điẻm lên bảng xếp hạng
	public void Btn_Leaderboard_Click ()
	{
		LDManager.Instance.GC_ReportHighScore ();
	}

	public void Btn_Rate_App() {
		Application.OpenURL ("market://details?id=com.example.matchgame");
	}

    /// <summary>
    /// Only a completed video changes anything; skipped and cancelled videos are ignored, and the
    /// life label is left as it is.
    /// </summary>
    void OnRewardUnityCallback(AdsManager.REWARDSTATE obj)
    {
        switch (obj)
        {
            case AdsManager.REWARDSTATE.DONE:
                // A finished rewarded video adds two lives to the stored count, 5 before the first round.
                life = PlayerPrefs.GetInt("life", 5) + 2;
                PlayerPrefs.SetInt("life", life);
                API_WebGame.Instance.PUT_LOG("DONE_VIDEO", LOG_TYPE.TRACKING);
                break;
            case AdsManager.REWARDSTATE.SKIP:
                break;
            case AdsManager.REWARDSTATE.CANCEL:
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Requests a rewarded video; any reward arrives later through OnRewardUnityCallback.
    /// </summary>
    public void Btn_Watch_video_Click()
    {
        SingletonObject<AdsManager>.instance.ShowRewardUnityADS();
    }
}
