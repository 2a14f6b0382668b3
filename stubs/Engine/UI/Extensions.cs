// Stand-in for the Unity UI Extensions package (UnityEngine.UI.Extensions): the infinite scroll
// component that loops a scroll view's children. Nothing is drawn, so Init has no layout to loop.
namespace UnityEngine.UI.Extensions
{
    public class UI_InfiniteScroll : MonoBehaviour
    {
        public void Init()
        {
        }
    }
}
