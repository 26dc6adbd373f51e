// Stand-in for android.graphics.drawables.Drawable: a drawable resource by id, with a nominal size; nothing is drawn.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }

        public virtual int IntrinsicWidth => 48;

        public virtual int IntrinsicHeight => 48;

        public void SetBounds(int left, int top, int right, int bottom)
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public override string ToString() => "@" + (StandIn.Droid.AppResources.Reference(ResourceId) ?? "drawable");
    }
}
