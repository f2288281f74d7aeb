// Stand-in for the maker's handler interfaces, through which Scene drives scenes, popups and overlays.
public interface IHandlerBase
{
    void DoDataExchange();
}

public interface IGameScene : IHandlerBase
{
    void OnEnterScene(object param);
    void OnLeaveScene();
}

public interface IPopupWnd : IHandlerBase
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

public interface IUIOverlay : IHandlerBase
{
    void OnEnterUIOveray(object param);
    void OnLeaveUIOveray();
}
