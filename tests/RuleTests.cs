// The rules that need no scene: bounds, camera visibility, the touch stick.
using IOGame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test calls Play.Fresh first, then builds only the objects it needs and calls the
    /// component methods directly.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void LevelBoundsClampKeepsXAndZInsideTheBoxCollider()
        {
            Play.Fresh();
            var go = new GameObject("Bounds", typeof(BoxCollider));
            go.GetComponent<BoxCollider>().size = new Vector3(10, 4, 20);
            go.transform.position = new Vector3(5, 0, 0);
            LevelBounds bounds = go.AddComponent<LevelBounds>();

            Assert.Equal(new Vector3(10, 7, -10), bounds.Clamp(new Vector3(30, 7, -15)));
            Assert.Equal(new Vector3(2, -3, 3), bounds.Clamp(new Vector3(2, -3, 3)));
            Assert.False(go.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void EncapsulateLevelFitsTheColliderToAllRenderersAndTheOrigin()
        {
            Play.Fresh();
            new GameObject("A", typeof(Renderer)).transform.position = new Vector3(10, 1, 10);
            var b = new GameObject("B", typeof(Renderer));
            b.transform.position = new Vector3(20, 0, -5);
            b.transform.localScale = new Vector3(2, 2, 2);
            var go = new GameObject("Bounds", typeof(BoxCollider), typeof(LevelBounds));

            go.GetComponent<LevelBounds>().EncapsulateLevel();

            Assert.Equal(new Vector3(10.5f, 0.25f, 2.25f), go.GetComponent<BoxCollider>().center);
            Assert.Equal(new Vector3(21, 2.5f, 16.5f), go.GetComponent<BoxCollider>().size);
        }

        [Fact]
        public void CameraSeesOnlyPointsInTheViewportMoreThanOneUnitAhead()
        {
            Play.Fresh();
            Camera camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();

            Assert.True(camera.Sees(new Vector3(0, 0, 5)));
            Assert.False(camera.Sees(new Vector3(0, 0, 0.5f)));
            Assert.False(camera.Sees(new Vector3(0, 0, -5)));
            Assert.False(camera.Sees(new Vector3(10, 0, 5)));
            camera.transform.rotation = Quaternion.Euler(0, 90, 0);
            Assert.True(camera.Sees(new Vector3(5, 0, 0)));
        }

        [Fact]
        public void TouchControlsTurnTheDragOfThePressingPointerIntoClampedAxes()
        {
            Play.Fresh();
            var go = new GameObject("Touch", typeof(RectTransform));
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 500);
            TouchControls touch = go.AddComponent<TouchControls>();

            touch.OnPointerDown(new PointerEventData { pointerId = 1 });
            touch.OnDrag(new PointerEventData { pointerId = 2, position = new Vector2(100, 0) });
            Assert.Equal(0, touch.Horizontal);
            touch.OnDrag(new PointerEventData { pointerId = 1, position = new Vector2(60, 50), pressPosition = new Vector2(10, 0) });
            Assert.Equal((0.5f, 0.5f), (touch.Horizontal, touch.Vertical));
            touch.OnDrag(new PointerEventData { pointerId = 1, position = new Vector2(-300, -400) });
            Assert.Equal(-0.6f, touch.Horizontal, 4);
            Assert.Equal(-0.8f, touch.Vertical, 4);

            // Once pointer 2 presses, lifting pointer 1 leaves the axes as they were. Only lifting
            // pointer 2 brings them back to zero.
            touch.OnPointerDown(new PointerEventData { pointerId = 2 });
            touch.OnPointerUp(new PointerEventData { pointerId = 1 });
            Assert.Equal(-0.6f, touch.Horizontal, 4);
            touch.OnPointerUp(new PointerEventData { pointerId = 2 });
            Assert.Equal((0f, 0f), (touch.Horizontal, touch.Vertical));
        }
    }
}
