// Стоит вместо интерфейса Unity (UnityEngine.UI): ничего не рисуется, компоненты держат значения.
namespace UnityEngine.UI {

	public class Image : Behaviour {
		public Sprite sprite;
	}

	public class Button : Behaviour {
	}

	public class GridLayoutGroup : Behaviour {
		public Vector2 cellSize;
		public Vector2 spacing;
	}

	public class Text : Behaviour {
		public string text;
	}
}
