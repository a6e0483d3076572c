using UnityEngine;

/// <summary>
/// One tile of the board, on pfb_AnimalIcon: its type, its cell and its sprites.
/// </summary>
public class AnimalItemController : MonoBehaviour {
	public UISprite spr_Animal;
	public UISprite spr_Selected;
	public UISprite spr_Hint;
	public int xPos;
	public int yPos;
	public int animalType;
	public MainController mainController;

	//chuyển phần tử tới ô mới
	public void MoveTo(int x, int y) {
		xPos = x;
		yPos = y;
		transform.localPosition = mainController.GetPositionAnimal (x, y);
	}

	// NGUI sends this message to a tapped tile.
	void OnClick() {
		mainController.SelectAnimal (this);
	}
}
