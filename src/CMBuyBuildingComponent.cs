/*
 * Building shop popup that lays out one CMBuyBuildingCell per data entry in a grid. Cells are
 * created once and reused across Init calls, and are rebuilt only when the theme changes. Every
 * Init then passes each cell its matching data entry, and the back button removes the views of
 * this component's own view type.
 */
using Ixnonia;
using UnityEngine;

public class CMBuyBuildingComponent : GenericMenuViewComponent {
  [SerializeField]
  UILabel lbl_title;
  [SerializeField]
  GameObject btn_back;
  [SerializeField]
  CMBuyBuildingCell cellPrefab;
  [SerializeField]
  Transform tr_cellparent;
  [SerializeField]
  UIGrid grid;
  /// <summary>
  /// Cells built for themename; later Init calls index cellDatas by cell, so they must pass at
  /// least as many entries.
  /// </summary>
  CMBuyBuildingCell[] cells;
  string themename;

  public override void Awake () {
    base.Awake ();
    if (btn_back) {
      UIEventListener.Get (btn_back).onClick += _OnClickBack;
    }
  }

  void _OnClickBack (GameObject go) {
    AudioSet.playGenericSFX ();
    // The view enum is parsed from menuViewComponentType, so that string must name a UIView value.
    UIController.Instance.RemoveAllViews ((UIView) System.Enum.Parse (typeof (UIView), menuViewComponentType));
  }

  internal void Init (BuildShopCellData[] cellDatas) {

    if (cells != null && themename != ThemeController.Instance.s_theme) {
      foreach (CMBuyBuildingCell c in cells) {
        Destroy (c.gameObject);
      }
      cells = null;
    }

    if (cells == null) {
      themename = ThemeController.Instance.s_theme;
      GalleryInfoComponent g = FindObjectOfType<GalleryInfoComponent> ();
      if (g && tr_cellparent && grid) {
        cells = new CMBuyBuildingCell[cellDatas.Length];
        for (int i = 0; i < cellDatas.Length; i++) {
          CMBuyBuildingCell cell = Instantiate (cellPrefab);
          cell.gameObject.SetActive (true);
          Utils.SetParentAndResetLocalTransform (tr_cellparent, cell.transform, true, true);
          cells[i] = cell;
        }

        // Reposition runs after every cell is parented under tr_cellparent.
        grid.enabled = true;
        grid.repositionNow = true;
      } else {
        Debug.LogError ("miss component");
      }
    }
    for (int i = 0; i < cells.Length; i++) {
      cells[i].Init (cellDatas[i]);
    }
  }

}
