// Stand-in for UnityEngine.Transform (Unity 4): local position/rotation/scale under a parent; world values are
// computed through the parent chain, so children follow their parent.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public sealed class Transform : Component
    {
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        /// <summary>
        /// localRotation is internal in this stub, so game code cannot read or set it, while
        /// Unity's Transform has it public.
        /// </summary>
        internal Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }

        public Vector3 position
        {
            get { return par is null ? lp : par.TransformPoint(lp); }
            set { lp = par is null ? value : par.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return par is null ? lr : par.rotation * lr; }
            set { lr = par is null ? value : Quaternion.Inverse(par.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return par is null ? ls : Vector3.Scale(par.lossyScale, ls); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lp + lr * Vector3.Scale(ls, p);
            return par is null ? v : par.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 w)
        {
            Vector3 p = Quaternion.Inverse(lr) * ((par is null ? w : par.InverseTransformPoint(w)) - lp);
            return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // Setting the parent keeps the world position, rotation and (as far as it can) scale.
        public Transform parent
        {
            get { return par; }
            set
            {
                Transform p = value ? value : null;
                if (ReferenceEquals(p, par)) return;
                Vector3 wp = position, wsc = lossyScale;
                Quaternion wr = rotation;
                if (par is not null) par.children.Remove(this);
                par = p;
                if (p is not null) p.children.Add(this);
                position = wp;
                rotation = wr;
                Vector3 psc = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(wsc.x, psc.x), Div(wsc.y, psc.y), Div(wsc.z, psc.z));
                if (p is not null) Engine.SetPrefab(this, p.gameObject.prefab);
                Engine.RefreshTree(gameObject);
            }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
    }
}
