// Stand-in for NGUI's widgets and panel (UIWidget, UILabel, UISprite, UITexture, UI2DSprite, UIPanel; the NGUI plug-in is not available here): our own code, written from the game's calls; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;
	// Only UITable reads the size, to lay its children out.
	public int width = 100;
	public int height = 100;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public string spriteName;
	[SerializeField] float m_fillAmount = 1f;

	public float fillAmount {
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}

public class UITexture : UIWidget {
	public Texture mainTexture;
}

public class UI2DSprite : UIWidget {
	public Sprite sprite2D;
}

// The panel's alpha fades every widget under it in NGUI; here it is only kept.
public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
}
