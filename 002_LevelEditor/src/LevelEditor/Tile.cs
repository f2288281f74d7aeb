/*
 * A clickable level-editor tile: it shows a sprite chosen by its index, scales its sprite and box
 * collider together, and turns mouse events into board locations for an IBoardInput listener.
 * ResetTile has to run before input is handled, because it supplies the camera and listener that
 * hit tests use. Hover and press come from Unity's OnMouse callbacks and release comes from
 * Update, and each press or release must be confirmed by a raycast that hits this tile's own
 * collider.
 */
using Alpha.CameraExtention;
using PriveLio;
using UnityEngine;

namespace LevelEditor {
	public class Tile : MonoBehaviour {
		[SerializeField]
		private Vector3 _offset;

		private IBoardInput _listener;
		private tk2dBaseSprite _sprite;
		private BoxCollider _bc;
		private Camera _camera;

		private Vector3 hoverLocation;
		private int enabledFrame = 0;

		public Vector3 Location {get; private set;}
		public Vector3 Offset {
			get { return _offset; }
		}
		public Color TileColor {
			get { return _sprite.color; }
			set { _sprite.color = value; }
		}

		private int _index;


		public int Index {
			get {
				return _index;
			}
			// Indices 95 to 98 share the tile_98 sprite, other positive indices use tile_<index>,
			// and zero or below use the plain tile sprite; _sprite is set in Awake, so that has to
			// run first.
			set {
				_index = value;

				if (_index >= 95 && _index < 99) {
					_sprite.SetSprite("tile_98");
				}
				else if (_index > 0) {
					_sprite.SetSprite("tile_" + _index);
				}
				else {
					_sprite.SetSprite("tile");
				}
			}
		}

		public int MemorialTile
		{
			get { return (Index == 94 ? 1 : 0); }
		}

		public int TileScale {
			get {
				// 95, 96 and 97 give 6, 5 and 4; everything else, 98 included, gives 2.
				int scaleInt = 2; // default

				if (Index == 95) {
					scaleInt = 6;
				}
				else if (Index == 96) {
					scaleInt = 5;
				}
				else if (Index == 97) {
					scaleInt = 4;
				}
				else {
					scaleInt = 2;
				}

				return scaleInt;
			}
		}

		public Vector2 Center {
			get { 
				if (_bc == null) {
					_bc = gameObject.GetComponent<BoxCollider>();
				}
				return _bc.center;
			}
		}

		public Vector2 Size {
			get { 
				if (_bc == null) {
					_bc = gameObject.GetComponent<BoxCollider>();
				}
				return _bc.size;
			}
		}

		public bool EnableInput {
			get {
				if (_bc == null) {
					_bc = gameObject.GetComponent<BoxCollider>();
				}
				return _bc.enabled;
			}

			set {
				if(_bc == null) {
					_bc = gameObject.GetComponent<BoxCollider>();
				}
				_bc.enabled = value;
			}
		}

		private void Awake() {
			_bc = gameObject.GetComponent<BoxCollider>();
			_sprite = gameObject.GetComponent<tk2dBaseSprite>();

			originSize = _bc.size;
			originCenter = _bc.center;
		}
		private void Update() {
			if (!_bc.enabled) {
				return;
			}
			if (Time.frameCount == enabledFrame) {
				return; // Because OnMouseExit & OnMouseEnter call at the same frame.
			}
			if (_listener == null) {
				return;
			}

			// The raycast callback reads the buttons again, so a frame in which both are released
			// reports only the left one.
			if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)) {
				RayCastOnMousePosition((success) => {
					if (success) {
						if (Input.GetMouseButtonUp(0)) {
							if (_listener != null) {
								_listener.OnMouseLeftUp(GetLocationAtMouse());
							}
						}
						else if (Input.GetMouseButtonUp(1)) {
							if (_listener != null) {
								_listener.OnMouseRightUp(GetLocationAtMouse());
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// The callback runs only when the ray hits something; a miss calls nothing, so listeners
		/// hear only about hits on this collider.
		/// </summary>
		private void RayCastOnMousePosition(System.Action<bool> onComplete = null) {

			Ray ray = _camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				if (hit.collider == _bc) {
					if (onComplete != null) {
						onComplete(true);
					}
				}
				else 
				{
					if (onComplete != null) {
						onComplete(false);
					}
				}
			}
		}

		private void OnEnable() {
			enabledFrame = Time.frameCount;
		}

		private void OnMouseEnter() {
			hoverLocation = GetLocationAtMouse();
			if (_listener != null) {
				_listener.OnMouseHover(hoverLocation, GetMouseIndex());
			}
		}

		private void OnMouseOver() {
			hoverLocation = GetLocationAtMouse();
			if (_listener != null) {
				_listener.OnMouseHover(hoverLocation, GetMouseIndex());
			}

			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
				RayCastOnMousePosition((success) => {
					if (success) {
						if (_listener != null) {
							_listener.OnMouseDown(GetLocationAtMouse(), GetMouseIndex());
						}
					}
				});
			}
		}

		/// <summary>
		/// Held buttons count as well as new presses, so hover can report which button is dragging;
		/// left wins over right, and -1 means none.
		/// </summary>
		private int GetMouseIndex() {
			int idx = -1;

			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0)) {
				idx = 0;
			}
			else if (Input.GetMouseButtonDown(1) || Input.GetMouseButton(1)) {
				idx = 1;
			}
			else {
				idx = -1;
			}

			return idx;
		}

		private void OnMouseExit() {
			hoverLocation = Vector3.zero;
		}
		private Vector2 originSize;
		private Vector2 originCenter;
		/// <summary>
		/// Sprite and collider scale by half of TileScale from the sizes saved in Awake, so
		/// repeated calls don't add up: 6 gives 3x and the default 2 gives 1x.
		/// </summary>
		public void SetTileScale() {
			float scaleValue = TileScale * 0.5f;
			Vector3 scaleVector = new Vector3(scaleValue, scaleValue, 1f);
			_sprite.scale = scaleVector;

			_bc.size = originSize * scaleValue;
			_bc.center = originCenter * scaleValue;
		}

		public void ResetTile (Vector3 location, Camera cam, IBoardInput listener) {
			Location = location;
			_listener = listener;
			_camera = cam;
			TileColor = Color.white;
		}

		/// <summary>
		/// Large tiles report the cell under the mouse rather than a quadrant: the point is shifted
		/// back by Offset times the layer z, then a ray cast toward -z from z 0.01 looks for a
		/// Cell; if none is found the result is Vector3.zero.
		/// </summary>
		private Vector3 GetBBLocationAtMouse() {
			Vector3 aux = _camera.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit hit;
			Cell cell = null;
			aux.x -= Offset.x * (Location).z;
			aux.y -= Offset.y * (Location).z;
			aux.z = 0.01f;
			if (Physics.Raycast(aux, Vector3.back, out hit)) {
				if (hit.collider.gameObject.GetComponent<Cell>() != null) {
					cell = hit.collider.gameObject.GetComponent<Cell>();
				}
			}
			if (cell != null) {
				return new Vector3 (cell.Location.x, cell.Location.y, Location.z);
			}
			return Vector3.zero;
		}

		private Vector3 GetLocationAtMouse() {
			if (Index >= 95 && Index < 99) {
				return GetBBLocationAtMouse();
			}
			
			Vector3 aux = _camera.ScreenToWorldPoint(Input.mousePosition);

			//we see the position of the mouse within the tile
			if (aux.y < _bc.bounds.center.y) {
				if (aux.x < _bc.bounds.center.x) {
					return Location;
				} 
				else {
					return Location + Vector3.right;
				}
			}
			else {
				if (aux.x < _bc.bounds.center.x) {
					return Location + Vector3.up;
				}
				else {
					return Location + Vector3.up + Vector3.right;
				}
			}
		}
	}
}
