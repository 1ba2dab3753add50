/// <summary>
/// 簡単チャットを配置する場所のドラッグ制御
/// </summary>
public class SimpleChatDragSurface : UIDragDropContainer
{
    public int slotID;
}
