// Plain stand-in for the Unity engine (UnityEngine): Camera (simple perspective maths), Material, Texture, Sprite and the renderers as values. Nothing is drawn or heard.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Host.SceneComponents<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // Pixels from the screen centre per unit of (side / depth), from the vertical field of view.
        private float Focal
        {
            get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); }
        }

        // x, y in pixels from the bottom left; z is the depth in front of the camera in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Focal;
            return new Vector3(Screen.width * 0.5f + local.x / local.z * f, Screen.height * 0.5f + local.y / local.z * f, local.z);
        }

        // A ray from the camera through the pixel: it passes through every point that maps to that pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float f = Focal;
            Vector3 local = new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        private Material[] materials = new Material[0];

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set
            {
                Material[] copy = materials.Length > 0 ? (Material[])materials.Clone() : new Material[1];
                copy[0] = value;
                materials = copy;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
