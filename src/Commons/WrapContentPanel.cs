/*
 * Groups inspector-assigned references to one scrolling panel's parts so other code can reach them
 * together.
 */
using UnityEngine;

namespace Commons
{
    public class WrapContentPanel : MonoBehaviour
    {
        public UIPanel panel;
        public UIScrollView scrollView;
        public UIGrid grid;
        public UICenterOnChild centerOnChild;
        public UIWrapContentEx wrapContent;
    }
}
