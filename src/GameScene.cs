/*
 * Runs one level of a number-grid puzzle in Unity: it picks a target sum from the saved level,
 * fills a square grid with random values, and precomputes every contiguous row, column or diagonal
 * run that adds up to the target. The player drags from a cell, and each frame the drag's
 * direction and length become a straight run of cells whose sum is shown. On release that run is
 * checked against the precomputed list. A found run keeps its colored line; finding them all
 * slides in a cover, saves the next level and a coin, and offers a reload. Hint, coin and reward
 * panels share one slide-in cover tracked in currScrCover, and DOTween animates every cover and
 * floating text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Rows are indexed by i from top to bottom and columns by j from left to right; gPosArr, gInst and
/// iVals share that [i, j] layout. gDesignWidth holds the cell side in screen pixels and is used
/// both for layout and for reading drag gestures.
/// </summary>
public class GameScene : MonoBehaviour
{
	/// <summary>
	/// Start overwrites these from the target number. Every target GenTargetNum can return (5 to
	/// 24) falls into one of the four size branches, so the grid is always square.
	/// </summary>
	private int maxRow = 4;
	private int maxCol = 4;
	public GameObject bgNumPrefab;
	private float gDesignWidth = 1f;
	public GameObject lineRens;
	public LineRenderer[] lines;
	private Vector2[,] gPosArr;
	private GameObject[,] gInst;
	private int[,] iVals;
	private bool isMouseMoving;
	/// <summary>
	/// Counts found runs. It picks both the LineRenderer child used for the current drag and,
	/// modulo Common.colors.Length, that line's color, so each found run keeps its own line.
	/// </summary>
	private int colorIndex;
	private int TARGET_NUM = 5;
	private INDEX initialIndex = new INDEX(-1, -1);
	/// <summary>
	/// Cells covered by the current drag, in drag order starting at the pressed cell; rebuilt on
	/// every drag frame and compared with allSatisfiedCombs on release.
	/// </summary>
	private List<INDEX> letterIndexLst = new List<INDEX>();
	private Vector2 mouseDownPos = new Vector2();
	private Vector2 mouseCurrPos = new Vector2();
	private int currTotal;
	private int max_comb;
	private int comb_count;
	/// <summary>
	/// Every run of two or more cells along a row, column or diagonal whose values sum to
	/// TARGET_NUM; bFound uses the same indexes to mark the runs already traced.
	/// </summary>
	private List<List<INDEX>> allSatisfiedCombs;
	private bool[] bFound;
	/// <summary>
	/// True while a hint blinks; ChangeColor loops on it and a new touch on a cell clears it.
	/// </summary>
	private bool isChanging;
	public GameObject txtBgPrefab;
	public GameObject txtShownPrefab;
	private Vector2 centerPos;
	public GameObject bgScreenPrefab;
	/// <summary>
	/// The one cover an overlay opener slid in, which the matching close handler later slides away.
	/// </summary>
	private GameObject currScrCover;
	public static GameScene Inst;
	/// <summary>
	/// Cleared while CheckResult runs, and left cleared once every run is found, which ends input
	/// for the level.
	/// </summary>
	private bool touchAllowed = true;

	private void Awake()
	{
		// Half the screen height divided by 100 makes one world unit equal 100 screen pixels, so
		// pixel sizes map to world distances at a fixed rate.
		Camera.main.orthographicSize = Screen.height / 100f / 2f;
		Application.targetFrameRate = 60;

		// Keeps one instance reachable through Inst; any other copy destroys its own GameObject.
		if (Inst == null)
		{
			Inst = this;
		}
		else if (Inst != this)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		// World position of the screen center, where covers slide to.
		centerPos = Camera.main.ScreenToWorldPoint(new Vector2(0.5f * Screen.width, 0.5f * Screen.height));
		Common.ShowTxtBg(TARGET_NUM, txtBgPrefab);
		// Each child of lineRens supplies one LineRenderer. Widths scale from 1.2 on a
		// 750-pixel-wide screen, for example 1.8 at 1125 pixels.
		lines = new LineRenderer[lineRens.transform.childCount];
		for (int i = 0; i < lineRens.transform.childCount; i++)
		{
			lines[i] = lineRens.transform.GetChild(i).gameObject.GetComponent<LineRenderer>();
			lines[i].sortingOrder = Common.LETTER_ZORDER + 3;
			lines[i].startWidth = 1.2f * (Screen.width / 750f);
			lines[i].endWidth = 1.2f * (Screen.width / 750f);
		}
		// Grid size grows with the target so larger sums have room: a target of 12 gives 5 by 5,
		// and 22 gives 7 by 7.
		TARGET_NUM = GenTargetNum();
		if (TARGET_NUM < 10)
		{
			maxRow = 4;
			maxCol = 4;
		}
		else if (TARGET_NUM < 15)
		{
			maxRow = 5;
			maxCol = 5;
		}
		else if (TARGET_NUM < 20)
		{
			maxRow = 6;
			maxCol = 6;
		}
		else if (TARGET_NUM < 25)
		{
			maxRow = 7;
			maxCol = 7;
		}

		gPosArr = GetPos(maxRow, maxCol, ref gDesignWidth);
		iVals = RndVals(TARGET_NUM, maxRow, maxCol);
		// Scale that makes the cell sprite's pixel width equal the cell size gDesignWidth.
		float sc = gDesignWidth / bgNumPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
		gInst = new GameObject[maxRow, maxCol];

		for (int i = 0; i < maxRow; i++)
		{
			for (int j = 0; j < maxCol; j++)
			{
				gInst[i, j] = InstGO(bgNumPrefab, gPosArr[i, j], sc, iVals[i, j].ToString(), Common.LETTER_ZORDER);
			}
		}

		// Precomputes every answer: each line from AllCombs is scanned for target runs, and all of
		// them are flattened into one list whose size is the level's goal.
		List<List<INDEX>> allCombs = AllCombs(maxRow, maxCol);
		allSatisfiedCombs = new List<List<INDEX>>();

		for (int i = 0; i < allCombs.Count; i++)
		{
			List<List<INDEX>> satisfied = FindRightLst(allCombs[i], TARGET_NUM);
			if (satisfied.Count > 0)
			{
				for (int j = 0; j < satisfied.Count; j++)
				{
					allSatisfiedCombs.Add(satisfied[j]);
				}
			}
		}

		bFound = new bool[allSatisfiedCombs.Count];
		for (int i = 0; i < allSatisfiedCombs.Count; i++)
		{
			bFound[i] = false;
		}
		max_comb = allSatisfiedCombs.Count;
		// A board with no solvable run is discarded by reloading the scene, which draws a new
		// target and new values.
		if (max_comb == 0)
		{
			StartCoroutine(NextLevel(0.01f));
		}
		GameFace.Inst.SetTxtSum("0/" + max_comb.ToString());
		GameFace.Inst.SetTxtTargetNum(TARGET_NUM.ToString());
		// On first play only, show the guide and grant a starting balance of COIN_PRICE coins.
		if (Common.GetInt(Common.KEY_FIRST_PLAY) == 0)
		{
			GameFace.Inst.SetCanvasGuideVisible(true);
			Common.SetInt(Common.KEY_COIN, Common.COIN_PRICE);
			Common.SetInt(Common.KEY_FIRST_PLAY, 1);
		}
		int val = Common.GetInt(Common.KEY_COIN);
		GameFace.Inst.SetTxtCoin(val.ToString());
		Common.ShowBanner();
		Common.CreateAds();
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the first level band yields 5 to 7, and
	/// levels from 25 on yield any value from 5 to 24.
	/// </summary>
	private int GenTargetNum()
	{
		int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);
		int range = 5;
		if (currLevel < 5)
		{
			range = RndInt(5, 8);
		}
		else if (currLevel < 10)
		{
			range = RndInt(5, 10);
		}
		else if (currLevel < 15)
		{
			range = RndInt(8, 15);
		}
		else if (currLevel < 20)
		{
			range = RndInt(15, 20);
		}
		else if (currLevel < 25)
		{
			range = RndInt(20, 25);
		}
		else
		{
			range = RndInt(5, 25);
		}

		return range;
	}

	/// <summary>
	/// Lays out a square grid whose side is the smaller of 94% of the screen width and 60% of its
	/// height. Cell centers start half a cell in from the left and 0.75 cell below the grid top,
	/// and rows go downward. Example: a 750 by 1334 screen gives side 705 and, with 4 columns,
	/// 176.25-pixel cells. gDW receives the cell size in screen pixels.
	/// </summary>
	private Vector2[,] GetPos(int row, int col, ref float gDW)
	{
		Vector2[,] posArr = new Vector2[row, col];
		float totalWidth = 0.94f * Screen.width;
		float totalHeight = 0.6f * Screen.height;
		if (totalWidth > totalHeight)
		{
			totalWidth = totalHeight;
		}
		float designWidth = totalWidth / col;
		gDW = designWidth;
		float x_0 = (Screen.width - totalWidth) / 2f;
		// The square's height equals its width, so the same side length centers it vertically.
		float y_0 = (Screen.height - totalWidth) / 2f;
		float y = totalWidth + y_0 - designWidth * 0.75f;

		for (int i = 0; i < row; i++)
		{
			float x = x_0 - designWidth / 2f;

			for (int j = 0; j < col; j++)
			{
				x += designWidth;
				posArr[i, j] = Camera.main.ScreenToWorldPoint(new Vector2(x, y));
			}
			y -= designWidth;
		}

		return posArr;
	}

	/// <summary>
	/// A press on a cell starts a drag from that cell's center. A release either checks the
	/// selection or clears an empty line, and while dragging the line follows the pointer every
	/// frame.
	/// </summary>
	private void Update()
	{
		if (touchAllowed)
		{
			if (Input.GetMouseButtonDown(0))
			{
				int i = 0;
				int j = 0;

				if (IsTouchValid(Input.mousePosition, ref i, ref j, maxRow, maxCol))
				{
					isMouseMoving = true;
					initialIndex.i = i;
					initialIndex.j = j;
					mouseDownPos = gPosArr[i, j];
					// Touching the board stops a blinking hint. The reset waits 1 second, longer
					// than ChangeColor's 0.4-second tick, so it runs after the blink loop's final
					// color change.
					if (isChanging)
					{
						isChanging = false;
						StartCoroutine(ResetToWhite(1f));
						GameFace.Inst.SetBtnHintVisible(true);
					}
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				isMouseMoving = false;
				if (letterIndexLst.Count > 0)
				{
					CheckResult();
				}
				else
				{
					ResetDraw(colorIndex);
				}
			}

			if (isMouseMoving)
			{
				mouseCurrPos = ScrToWorldSpace(Input.mousePosition);
				DrawLineRenderer(colorIndex, Common.colors[colorIndex % Common.colors.Length], mouseDownPos, mouseCurrPos);
			}
		}
	}

	/// <summary>
	/// Sets the line's two ends, then rebuilds letterIndexLst. The selection comes from
	/// mouseDownPos and mouseCurrPos, not from pos0 and pos1, so a caller drawing a snapped line
	/// still keeps the drag's cells.
	/// </summary>
	private void DrawLineRenderer(int cIndex, Color32 _color, Vector2 pos0, Vector2 pos1)
	{
		lines[cIndex].positionCount = 2;
		lines[cIndex].numCapVertices = 30;
		lines[cIndex].SetPosition(0, pos0);
		lines[cIndex].SetPosition(1, pos1);
		lines[cIndex].startColor = _color;
		lines[cIndex].endColor = _color;

		letterIndexLst.Clear();
		DetectNumLetters();
	}

	private string currNumStr = string.Empty;

	/// <summary>
	/// Turns the drag into a straight run of cells, measured in screen pixels. A drag no longer
	/// than one cell leaves the selection empty. If |dy| and |dx| differ by under half a cell the
	/// drag is diagonal; otherwise it counts as horizontal or vertical only when the other axis
	/// moved under half a cell. Screen y grows upward while row i grows downward, so upward drags
	/// decrement i.
	/// </summary>
	private void DetectNumLetters()
	{
		Vector2 scrPos0 = Camera.main.WorldToScreenPoint(mouseDownPos);
		Vector2 scrPos1 = Camera.main.WorldToScreenPoint(mouseCurrPos);
		float dist = Vector2.Distance(scrPos0, scrPos1);
		if (dist > gDesignWidth)
		{
			float deltaX = scrPos1.x - scrPos0.x;
			float deltaY = scrPos1.y - scrPos0.y;
			int colorIndex = 0;
			int i = initialIndex.i;
			int j = initialIndex.j;
			float ratio = Mathf.Abs(deltaY) - Mathf.Abs(deltaX);

			if (Mathf.Abs(ratio) < gDesignWidth / 2)
			{
				// Steps follow the cell diagonal, side times 1.4142. Example: with 176-pixel
				// cells, a 500-pixel drag gives 500 / 249 = 2 steps, so three cells including the
				// start.
				int num = (int)(dist / (gDesignWidth * 1.4142f));
				if (deltaX > 0 && deltaY > 0)
				{
					colorIndex = 4;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i--;
						j++;
						ResultStr(ref currNumStr, i, j);
					}
				}
				else if (deltaX < 0 && deltaY > 0)
				{
					colorIndex = 5;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i--;
						j--;
						ResultStr(ref currNumStr, i, j);
					}
				}
				else if (deltaX > 0 && deltaY < 0)
				{
					colorIndex = 6;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i++;
						j++;
						ResultStr(ref currNumStr, i, j);
					}
				}
				else
				{
					colorIndex = 7;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i++;
						j--;
						ResultStr(ref currNumStr, i, j);
					}
				}
			}
			else if (Mathf.Abs(deltaX) > gDesignWidth && Mathf.Abs(deltaY) < gDesignWidth / 2)
			{
				// Example: a 400-pixel rightward drag over 176-pixel cells gives 2 steps,
				// selecting three cells of the row.
				int num = (int)(dist / gDesignWidth);
				if (deltaX > 0)
				{
					colorIndex = 0;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						j++;
						ResultStr(ref currNumStr, i, j);
					}
				}
				else
				{
					colorIndex = 2;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						j--;
						ResultStr(ref currNumStr, i, j);
					}
				}
			}
			else if (Mathf.Abs(deltaX) < gDesignWidth / 2 && Mathf.Abs(deltaY) > gDesignWidth)
			{
				int num = (int)(dist / gDesignWidth);
				if (deltaY > 0)
				{
					colorIndex = 1;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i--;
						ResultStr(ref currNumStr, i, j);
					}
				}
				else
				{
					colorIndex = 3;
					currNumStr = gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
					letterIndexLst.Add(new INDEX(i, j));
					for (int step = 0; step < num; step++)
					{
						i++;
						ResultStr(ref currNumStr, i, j);
					}
				}
			}
			else
			{
				currNumStr = string.Empty;
			}
			// Builds the shown sum, for example "2 + 3 = 5", and keeps currTotal for CheckResult.
			currTotal = 0;
			string[] strArr = new string[letterIndexLst.Count];
			string result = string.Empty;
			for (int i1 = 0; i1 < letterIndexLst.Count; i1++)
			{
				strArr[i1] = iVals[letterIndexLst[i1].i, letterIndexLst[i1].j].ToString();
				currTotal += iVals[letterIndexLst[i1].i, letterIndexLst[i1].j];
				if (i1 == 0)
				{
					result = strArr[i1];
				}
				else
				{
					result = result + " + " + strArr[i1];
				}
			}
			result = result + " = " + currTotal.ToString();
			GameFace.Inst.SetTxtShow(result);
		}
	}

	/// <summary>
	/// Steps that leave the grid add nothing. Every direction moves i and j monotonically, so once
	/// one step is off the board the rest are too, and an overlong drag stops at the edge.
	/// </summary>
	private void ResultStr(ref string str, int i, int j)
	{
		if (IsValidIndex(i, j, maxRow, maxCol))
		{
			str = str + gInst[i, j].GetComponentInChildren<TextMeshPro>().text;
			letterIndexLst.Add(new INDEX(i, j));
		}
	}

	private bool IsValidIndex(int i, int j, int row, int col)
	{
		bool bRow = i >= 0 && i < row;
		bool bCol = j >= 0 && j < col;
		return bRow && bCol;
	}

	private Vector2 ScrToWorldSpace(Vector2 pos)
	{
		return Camera.main.ScreenToWorldPoint(pos);
	}

	private GameObject InstGO(GameObject _go, Vector2 pos, float sc, string _str, int zOrder)
	{
		GameObject goInst = InstGO(_go, pos, sc, zOrder);
		goInst.GetComponentInChildren<TextMeshPro>().text = _str;
		return goInst;
	}

	/// <summary>
	/// sc is applied to both axes; sortingOrder decides which sprites draw on top.
	/// </summary>
	private GameObject InstGO(GameObject _go, Vector2 pos, float sc, int zOrder)
	{
		var goInst = Instantiate(_go, pos, Quaternion.identity);
		goInst.transform.localScale = new Vector2(sc, sc);
		goInst.GetComponent<SpriteRenderer>().sortingOrder = zOrder;
		return goInst;
	}

	/// <summary>
	/// Each value runs from 1 to about half the target. For target 7 the exclusive bound is
	/// (int)4.0 = 4, giving 1 to 3, so no single cell reaches the target and every run needs at
	/// least two cells.
	/// </summary>
	private int[,] RndVals(int targetNum, int row, int col)
	{
		int[,] vals = new int[row, col];
		for (int i = 0; i < row; i++)
		{
			for (int j = 0; j < col; j++)
			{
				vals[i, j] = RndInt(1, (int)(targetNum / 2f + 0.5f));
			}
		}

		return vals;
	}

	private int RndInt(int start, int end)
	{
		return UnityEngine.Random.Range(start, end);
	}

	/// <summary>
	/// Lists every straight line of cells: rows left to right, then columns top to bottom.
	/// Anti-diagonals (constant i + j) follow in two passes, upper-left half and then lower-right
	/// half, then the main diagonal, then the diagonals above and below it. Loop bounds mix the
	/// parameters with maxRow and maxCol, which agree because Start passes the fields.
	/// </summary>
	private List<List<INDEX>> AllCombs(int row, int col)
	{
		List<List<INDEX>> results = new List<List<INDEX>>();

		for (int i = 0; i < row; i++)
		{
			List<INDEX> lstI = new List<INDEX>();
			for (int j = 0; j < col; j++)
			{
				lstI.Add(new INDEX(i, j));
			}
			results.Add(lstI);
		}

		for (int j = 0; j < col; j++)
		{
			List<INDEX> lstJ = new List<INDEX>();
			for (int i = 0; i < row; i++)
			{
				lstJ.Add(new INDEX(i, j));
			}
			results.Add(lstJ);
		}

		// Example on 4 by 4: k = 2 gives (2,0), (1,1), (0,2).
		for (int k = 1; k < maxRow; k++)
		{
			List<INDEX> lstK = new List<INDEX>();
			for (int i = 0; i <= k; i++)
			{
				lstK.Add(new INDEX(k - i, i));
			}
			results.Add(lstK);
		}

		// Example on 4 by 4: k = 1 gives (3,1), (2,2), (1,3), and k = 3 gives only the corner
		// (3,3), which can never form a run.
		for (int k = 1; k < maxCol; k++)
		{
			List<INDEX> lstK = new List<INDEX>();
			int j = k;
			for (int i = maxRow - 1; i >= k; i--)
			{
				lstK.Add(new INDEX(i, j));
				j++;
			}
			results.Add(lstK);
		}

		List<INDEX> lstMain = new List<INDEX>();
		for (int i = 0; i < maxRow; i++)
		{
			lstMain.Add(new INDEX(i, i));
		}
		results.Add(lstMain);

		for (int k = 1; k < maxCol - 1; k++)
		{
			List<INDEX> lstK = new List<INDEX>();
			int j = k;
			for (int i = 0; i < maxRow - k; i++)
			{
				lstK.Add(new INDEX(i, j));
				j++;
			}
			results.Add(lstK);
		}

		for (int k = 1; k < maxRow - 1; k++)
		{
			List<INDEX> lstK = new List<INDEX>();
			int i = k;
			for (int j = 0; j < maxCol - k; j++)
			{
				lstK.Add(new INDEX(i, j));
				i++;
			}
			results.Add(lstK);
		}

		return results;
	}

	/// <summary>
	/// From each start cell except the last, adds the following cells until the running total
	/// equals the target, and keeps that run. Values are positive, so each start has at most one
	/// such run. Example: values 2, 3, 1, 4 with target 5 give runs over cells 0 to 1 and 2 to 3;
	/// start 1 reaches 4, then 8, and is dropped.
	/// </summary>
	private List<List<INDEX>> FindRightLst(List<INDEX> _lst, int targetNum)
	{
		List<List<INDEX>> resultsLst = new List<List<INDEX>>();
		for (int i = 0; i < _lst.Count - 1; i++)
		{
			bool bExist = false;
			List<INDEX> lstEach = new List<INDEX>();
			int total = iVals[_lst[i].i, _lst[i].j];
			lstEach.Add(new INDEX(_lst[i].i, _lst[i].j));
			for (int j = i + 1; j < _lst.Count; j++)
			{
				total += iVals[_lst[j].i, _lst[j].j];
				lstEach.Add(new INDEX(_lst[j].i, _lst[j].j));
				if (total == targetNum)
				{
					bExist = true;
					break;
				}
			}

			if (bExist)
			{
				resultsLst.Add(lstEach);
			}
		}
		return resultsLst;
	}

	/// <summary>
	/// Tests each cell's square, one cell side wide and centered on its screen position, and
	/// reports the first hit in row-major order through _i and _j.
	/// </summary>
	private bool IsTouchValid(Vector2 pos, ref int _i, ref int _j, int row, int col)
	{
		bool bValid = false;

		for (int i = 0; i < row; i++)
		{
			for (int j = 0; j < col; j++)
			{
				Vector2 gridPos = Camera.main.WorldToScreenPoint(gPosArr[i, j]);
				Rect gRect = new Rect(gridPos.x - gDesignWidth / 2, gridPos.y - gDesignWidth / 2, gDesignWidth, gDesignWidth);
				if (gRect.Contains(pos))
				{
					bValid = true;
					_i = i;
					_j = j;
					break;
				}
			}
			if (bValid)
			{
				break;
			}
		}

		return bValid;
	}

	private bool IsSameIndex(INDEX i0, INDEX i1)
	{
		if (i0.i == i1.i && i0.j == i1.j)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Order-sensitive and cell for cell; callers test the reversed list separately.
	/// </summary>
	private bool IsSameLst(List<INDEX> srcLst, List<INDEX> desLst)
	{
		bool bSame = true;
		if (srcLst.Count == desLst.Count)
		{
			for (int i = 0; i < srcLst.Count; i++)
			{
				if (!IsSameIndex(srcLst[i], desLst[i]))
				{
					bSame = false;
					break;
				}
			}
		}
		else
		{
			bSame = false;
		}

		return bSame;
	}

	/// <summary>
	/// Matches a run in either direction, so a run dragged from end to start still counts.
	/// </summary>
	private bool IsInLst(List<List<INDEX>> doubleLst, List<INDEX> lst)
	{
		bool bExist = false;

		for (int i = 0; i < doubleLst.Count; i++)
		{
			List<INDEX> srcLst = doubleLst[i];
			if (srcLst.Count == lst.Count)
			{
				if (IsSameLst(srcLst, lst) || IsSameLst(srcLst, GetReverseLst(lst)))
				{
					bExist = true;
					break;
				}
			}
		}

		return bExist;
	}

	private List<INDEX> GetReverseLst(List<INDEX> lst)
	{
		List<INDEX> revLst = new List<INDEX>();
		for (int i = lst.Count - 1; i >= 0; i--)
		{
			revLst.Add(lst[i]);
		}
		return revLst;
	}

	private List<INDEX> CloneLst(List<INDEX> lst)
	{
		List<INDEX> newLst = new List<INDEX>();
		for (int i = 0; i < lst.Count; i++)
		{
			newLst.Add(new INDEX(lst[i].i, lst[i].j));
		}
		return newLst;
	}

	/// <summary>
	/// Same matching as IsInLst but returns the position, which is also the run's index in bFound,
	/// or -1 when absent.
	/// </summary>
	private int IndexInLst(List<List<INDEX>> doubleLst, List<INDEX> lst)
	{
		int result = -1;

		for (int i = 0; i < doubleLst.Count; i++)
		{
			List<INDEX> srcLst = doubleLst[i];
			if (srcLst.Count == lst.Count)
			{
				if (IsSameLst(srcLst, lst) || IsSameLst(srcLst, GetReverseLst(lst)))
				{
					result = i;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Returns a copy of the first unfound run, or an empty list once all are found. The loop
	/// indexes bFound alongside doubleLst, so it expects allSatisfiedCombs.
	/// </summary>
	private List<INDEX> HintLst(List<List<INDEX>> doubleLst)
	{
		List<INDEX> result = new List<INDEX>();

		int index = -1;
		for (int i = 0; i < doubleLst.Count; i++)
		{
			if (!bFound[i])
			{
				index = i;
				break;
			}
		}
		if (index > -1)
		{
			List<INDEX> srcLst = doubleLst[index];
			for (int i = 0; i < srcLst.Count; i++)
			{
				result.Add(new INDEX(srcLst[i].i, srcLst[i].j));
			}
		}

		return result;
	}

	/// <summary>
	/// Accepts the selection only when its sum is the target, it matches a stored run, and that run
	/// was not found before. A repeated run is treated as wrong and its line is cleared.
	/// </summary>
	private void CheckResult()
	{
		touchAllowed = false;
		bool bCorrect = false;
		if (currTotal == TARGET_NUM)
		{
			int locate = IndexInLst(allSatisfiedCombs, letterIndexLst);
			if (locate > -1)
			{
				if (!bFound[locate])
				{
					bCorrect = true;
					comb_count++;
					GameFace.Inst.SetTxtSum(comb_count.ToString() + "/" + max_comb.ToString());
					bFound[locate] = true;
					StartCoroutine(ShowTxt(0.1f));
				}
			}
		}
		if (bCorrect)
		{
			Common.RightSound();
			int i1 = letterIndexLst[0].i;
			int j1 = letterIndexLst[0].j;
			int i2 = letterIndexLst[letterIndexLst.Count - 1].i;
			int j2 = letterIndexLst[letterIndexLst.Count - 1].j;
			// Redraws the accepted line snapped to the first and last cell centers, then advances
			// colorIndex so this LineRenderer keeps the mark and the next drag uses a fresh one.
			DrawLineRenderer(colorIndex, Common.colors[colorIndex % Common.colors.Length], gPosArr[i1, j1], gPosArr[i2, j2]);
			colorIndex++;
		}
		else
		{
			ResetDraw(colorIndex);
		}
		// Once every run is found, input stays disabled and the completion cover starts after half
		// a second.
		if (comb_count == max_comb)
		{
			touchAllowed = false;
			Debug.Log("Done");
			StartCoroutine(ScreenCover(0.5f));
		}
		else
		{
			touchAllowed = true;
		}
	}

	private void ResetDraw(int _index)
	{
		lines[_index].positionCount = 0;
	}

	/// <summary>
	/// Blinks the first unfound run; when none remain nothing starts and isChanging stays false.
	/// </summary>
	public void ShowHint()
	{
		List<INDEX> LstToHint = HintLst(allSatisfiedCombs);
		if (LstToHint.Count > 0)
		{
			isChanging = true;
			StartCoroutine(ChangeColor(0.4f, 1, LstToHint));
		}
	}

	/// <summary>
	/// Every waitTime seconds it sets the run's text to red on odd c and white on even c, starting
	/// red because the caller passes 1. The counter wraps after 5000 to stay bounded. The flag is
	/// read only after each color change, so one more change follows its clearing.
	/// </summary>
	private IEnumerator ChangeColor(float waitTime, int c, List<INDEX> lst)
	{
		while (isChanging)
		{
			yield return new WaitForSeconds(waitTime);
			if (c % 2 == 1)
			{
				for (int i = 0; i < lst.Count; i++)
				{
					gInst[lst[i].i, lst[i].j].GetComponentInChildren<TextMeshPro>().color = Common.red;
				}
			}
			else
			{
				for (int i = 0; i < lst.Count; i++)
				{
					gInst[lst[i].i, lst[i].j].GetComponentInChildren<TextMeshPro>().color = Common.white;
				}
			}

			c += 1;
			if (c > 5000)
			{
				c = 0;
			}
		}
	}

	/// <summary>
	/// Restores every cell's text to white, including cells tinted by a hint.
	/// </summary>
	private IEnumerator ResetToWhite(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		for (int i = 0; i < maxRow; i++)
		{
			for (int j = 0; j < maxCol; j++)
			{
				gInst[i, j].GetComponentInChildren<TextMeshPro>().color = Common.white;
			}
		}
	}

	/// <summary>
	/// Spawns a random entry of Common.phrases at 70% of screen height, sized to 40% of the screen
	/// width relative to its sprite and drawn above the board. FlyUp then moves it to 85% height
	/// and destroys it.
	/// </summary>
	private IEnumerator ShowTxt(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Vector2 pos = Camera.main.ScreenToWorldPoint(new Vector2(0.5f * Screen.width, 0.7f * Screen.height));
		Vector2 nextPos = Camera.main.ScreenToWorldPoint(new Vector2(0.5f * Screen.width, 0.85f * Screen.height));
		int n = RndInt(0, Common.phrases.Length);
		float sc = 0.4f * Screen.width / txtShownPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
		GameObject instTxt = InstGO(txtShownPrefab, pos, sc, Common.phrases[n], 10 * Common.LETTER_ZORDER);
		StartCoroutine(FlyUp(0.2f, 0.6f, instTxt, nextPos));
	}

	private IEnumerator FlyUp(float waitTime, float timeFly, GameObject _go, Vector2 pos)
	{
		yield return new WaitForSeconds(waitTime);
		_go.transform.DOMove(pos, timeFly).OnComplete(delegate
		{
			Destroy(_go);
		});
	}

	/// <summary>
	/// Creates a screen-sized cover centered half a screen to the left, out of view. Callers slide
	/// it to centerPos, and CoverRev later moves it past the right edge and destroys it.
	/// </summary>
	private GameObject InstCover()
	{
		Vector2 pos = Camera.main.ScreenToWorldPoint(new Vector2(-.5f * Screen.width, 0.5f * Screen.height));
		float sx = Screen.width / bgScreenPrefab.GetComponent<SpriteRenderer>().sprite.rect.width;
		float sy = Screen.height / bgScreenPrefab.GetComponent<SpriteRenderer>().sprite.rect.height;
		GameObject scrCover = InstGO(bgScreenPrefab, pos, 1f, Common.LETTER_ZORDER * 10);
		scrCover.transform.localScale = new Vector2(sx, sy);
		return scrCover;
	}

	/// <summary>
	/// Saves progress before animating. The level advances only while it is below MAX_LEVEL - 1, so
	/// the last level repeats, and one coin is added. The message counts currLevel + 1, so the
	/// first level reads as 1.
	/// </summary>
	private IEnumerator ScreenCover(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		GameObject scrCover = InstCover();
		int currLevel = Common.GetInt(Common.KEY_CURR_LEVEL);
		if (currLevel < Common.MAX_LEVEL - 1)
		{
			Common.SetInt(Common.KEY_CURR_LEVEL, currLevel + 1);
		}
		string txtLevel = "You've completed " + (currLevel + 1).ToString() + " out of " + Common.MAX_LEVEL.ToString() + " levels.";
		Common.SetInt(Common.KEY_COIN, Common.GetInt(Common.KEY_COIN) + 1);
		scrCover.transform.DOMove(centerPos, 1.5f).OnComplete(delegate
		{
			GameFace.Inst.SetTxtLevel(txtLevel);
			GameFace.Inst.SetCanvasSSVisible(true);
			StartCoroutine(ShowAds(0.1f));
		});
	}

	/// <summary>
	/// Reloading the scene reruns Start, which reads the saved level to pick the next target.
	/// </summary>
	public void NextLevel()
	{
		GameFace.Inst.SetCanvasSSVisible(false);
		StartCoroutine(NextLevel(0.5f));
	}

	private IEnumerator NextLevel(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		SceneManager.LoadScene("GameScene");
	}

	/// <summary>
	/// Each overlay opener stores its cover in currScrCover and shows its panel when the slide
	/// ends. The matching close handler hides the panel and slides that stored cover away, so an
	/// opener must run before its close.
	/// </summary>
	public void MoreCoinRequire()
	{
		currScrCover = InstCover();
		currScrCover.transform.DOMove(centerPos, 1f).OnComplete(delegate
		{
			GameFace.Inst.SetCanvasWatchVidVisible(true);
		});
	}

	public void CoinRequireQuit()
	{
		GameFace.Inst.SetCanvasWatchVidVisible(false);
		StartCoroutine(CoverRev(0.1f, 1f, currScrCover));
	}

	/// <summary>
	/// Adds COIN_PRICE coins, updates the display, and removes the video cover after a half-second
	/// delay.
	/// </summary>
	public void RewardSuccess()
	{
		int amount = Common.GetInt(Common.KEY_COIN);
		amount += Common.COIN_PRICE;
		Common.SetInt(Common.KEY_COIN, amount);
		GameFace.Inst.SetTxtCoin(amount.ToString());
		GameFace.Inst.SetCanvasWatchVidVisible(false);
		StartCoroutine(CoverRev(0.5f, 1f, currScrCover));
	}

	private IEnumerator CoverRev(float waitTime, float timeMove, GameObject _go)
	{
		yield return new WaitForSeconds(waitTime);
		Vector2 nextPos = Camera.main.ScreenToWorldPoint(new Vector2(1.5f * Screen.width, 0.5f * Screen.height));
		_go.transform.DOMove(nextPos, timeMove).OnComplete(delegate
		{
			Destroy(_go);
		});
	}

	/// <summary>
	/// Deducts COIN_PRICE coins and saves the new balance before starting the blinking hint.
	/// </summary>
	public void ShowHintYes()
	{
		GameFace.Inst.SetCanvasHintVisible(false);
		StartCoroutine(CoverRev(0.1f, 1f, currScrCover));
		int amount = Common.GetInt(Common.KEY_COIN);
		amount -= Common.COIN_PRICE;
		Common.SetInt(Common.KEY_COIN, amount);
		GameFace.Inst.SetTxtCoin(amount.ToString());
		ShowHint();
	}

	/// <summary>
	/// Declining leaves coins unchanged and shows the hint button again.
	/// </summary>
	public void ShowHintNo()
	{
		GameFace.Inst.SetCanvasHintVisible(false);
		StartCoroutine(CoverRev(0.1f, 1f, currScrCover));
		GameFace.Inst.SetBtnHintVisible(true);
	}

	public void ShowHintOption()
	{
		currScrCover = InstCover();
		currScrCover.transform.DOMove(centerPos, 1f).OnComplete(delegate
		{
			GameFace.Inst.SetCanvasHintVisible(true);
		});
	}

	public void ShowNotEnoughCoin()
	{
		currScrCover = InstCover();
		currScrCover.transform.DOMove(centerPos, 1f).OnComplete(delegate
		{
			GameFace.Inst.SetCanvasNotEnoughCoinVisible(true);
		});
	}

	public void CloseNotEnoughCoinAlert()
	{
		GameFace.Inst.SetCanvasNotEnoughCoinVisible(false);
		StartCoroutine(CoverRev(0.1f, 1f, currScrCover));
	}

	/// <summary>
	/// Hides the banner before showing the full ad.
	/// </summary>
	private IEnumerator ShowAds(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Common.HideBanner();
		Common.ShowAds();
	}
}
