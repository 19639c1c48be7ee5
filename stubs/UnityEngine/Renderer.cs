// Stand-in for Unity's Renderer, MeshRenderer, SkinnedMeshRenderer and SpriteRenderer (headless):
// nothing is drawn; they keep enabled, their materials and bounds. Reading material gives this
// renderer its own copy of the shared material once, as Unity does.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool _instanced;

		public bool enabled { get; set; } = true;

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { _materials = new[] { value }; _instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		void Instance()
		{
			if (_instanced) return;
			for (int i = 0; i < _materials.Length; i++)
				if (_materials[i] != null)
				{
					var copy = new Material(_materials[i]);
					copy.name = _materials[i].name + " (Instance)";
					_materials[i] = copy;
				}
			_instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer { }
}
