/*
 * Animates one GameObject over time as a component. Builder calls set the duration, delay, ease,
 * mode, time scale and an optional coordinate matrix. Extension methods register IAction
 * subclasses, one instance per type, through GetAction. Go calls each action's Go to capture start
 * values. After that, each frame Update spends the delay, advances currentTime and lets its setter
 * ease the normalized time and push it to every action in registration order. Time-keyed events
 * fire when the clock crosses them. In Normal mode the component destroys itself at the end and
 * then calls the completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UAnimation
{
    public class Tween : MonoBehaviour
    {
        /// <summary>
        /// Null means no easing: EaseValue then returns the mode-adjusted time unchanged.
        /// </summary>
        private EaseFunction _easeFunc = null;
        private bool _isRunning = false;
        private float _currentTime = 0;
        private float _seconds = 1;
        /// <summary>
        /// Counts down in Update. A negative value given to Delay skips both the wait and the
        /// onStart callback, because that block only runs while the value is at least zero.
        /// </summary>
        private float _delaySeconds = 0;
        private Action _onComplete;

        private TweenMode _mode;

        /// <summary>
        /// Kept sorted by ascending time by AddEvent. Times are in seconds of currentTime, not
        /// normalized.
        /// </summary>
        private List<TweenEvent> _eventList = new List<TweenEvent>();
        /// <summary>
        /// Holds one action per type. The parallel _types list keeps registration order, so actions
        /// are updated in the order they were first requested rather than in dictionary order.
        /// </summary>
        private Dictionary<Type, IAction> _actionMap = new Dictionary<Type, IAction>();
        private List<Type> _types = new List<Type>();
        private bool _ignoreSystemTimeScale = false;
        /// <summary>
        /// Stays identity until SetMatrix is called. MoveTo, ScaleTo and Move read it in their Go
        /// to map the values they were given into the parent's local space.
        /// </summary>
        private Matrix4x4 _matrix = Matrix4x4.identity;
        private bool _enableMatrix = false;
        private Action _onStart;
        private Action<float> _onUpdate;
        /// <summary>
        /// Multiplies each frame's advance. A negative value runs the clock backwards, as GoInverse
        /// does with -1.
        /// </summary>
        private float _timeScale = 1;

        /// <summary>
        /// The strict &lt; puts a new event after existing events with the same time, so equal
        /// times fire in the order they were added. For example, with [0.2, 0.5], adding 0.3
        /// inserts at index 1 and adding 0.5 appends.
        /// </summary>
        public Tween AddEvent(float t, Action action)
        {
            var tweenEvent = new TweenEvent(t, action);
            for (var i = 0; i < _eventList.Count; i++)
            {
                if (t < _eventList[i].time)
                {
                    _eventList.Insert(i, tweenEvent);
                    return this;
                }
            }
            _eventList.Add(tweenEvent);
            return this;
        }

        /// <summary>
        /// The window is swapped into ascending order so reverse playback fires events too. Both
        /// ends are inclusive: a frame going from 0.48 to 0.52 fires an event at 0.5. Events whose
        /// fired flag is set are skipped.
        /// </summary>
        private void TryToFireEvent(float fromTime, float toTime)
        {
            if (fromTime > toTime)
            {
                var tem = fromTime;
                fromTime = toTime;
                toTime = tem;
            }
            for (var i = 0; i < _eventList.Count; i++)
            {
                var e = _eventList[i];
                if (e.fired)
                {
                    continue;
                }
                if (e.time >= fromTime && e.time <= toTime)
                {
                    e.Invoke();
                }
            }
        }

        public Tween SetMatrix(Matrix4x4 matrix)
        {
            _matrix = matrix;
            _enableMatrix = true;
            return this;
        }

        public bool enableMatrix => _enableMatrix;

        public Matrix4x4 matrix => _matrix;

        /// <summary>
        /// worldToLocalMatrix of the parent turns world-space targets into the parent-local values
        /// the actions write. With no parent the existing matrix setting is left as it is.
        /// </summary>
        public Tween SetMatrixWorld()
        {
            if (transform.parent)
            {
                SetMatrix(transform.parent.worldToLocalMatrix);
            }
            return this;
        }

        /// <summary>
        /// Turns mapping off, so From/To values are used directly as local values.
        /// </summary>
        public Tween SetMatrixLocal()
        {
            _enableMatrix = false;
            _matrix = Matrix4x4.identity;
            return this;
        }

        /// <summary>
        /// Matrices apply right to left: a point in space's local coordinates goes to world first,
        /// then into this object's parent-local space.
        /// </summary>
        public Tween SetMatrixSpace(Transform space)
        {
            var m = space.localToWorldMatrix;
            if (transform.parent)
            {
                m = transform.parent.worldToLocalMatrix * m;
            }
            SetMatrix(m);
            return this;
        }

        /// <summary>
        /// OnInit runs before the action is stored, so its tween property is set before any caller
        /// can use it. Dictionary.Add throws on a duplicate type, and both GetAction overloads
        /// guard against that with ContainsKey.
        /// </summary>
        void RegAction(IAction action)
        {
            action.OnInit(this);
            _actionMap.Add(action.GetType(), action);
            _types.Add(action.GetType());
        }

        public Tween IgnoreSystemTimeScale(bool enable)
        {
            _ignoreSystemTimeScale = enable;
            return this;
        }

        /// <summary>
        /// Creates the action lazily on first request and returns that same instance afterwards. A
        /// second MoveTo call on one tween reconfigures the existing action instead of adding
        /// another.
        /// </summary>
        public T GetAction<T>() where T : IAction
        {
            var type = typeof(T);
            if (!_actionMap.ContainsKey(type))
            {
                RegAction(Activator.CreateInstance<T>());
            }
            return _actionMap[type] as T;
        }

        /// <summary>
        /// The type needs a public parameterless constructor and must derive from IAction.
        /// Otherwise the as-cast yields null and OnInit fails on it.
        /// </summary>
        public IAction GetAction(Type type)
        {
            if (!_actionMap.ContainsKey(type))
            {
                RegAction(Activator.CreateInstance(type) as IAction);
            }
            return _actionMap[type];
        }

        public Tween Mode(TweenMode mode)
        {
            _mode = mode;
            return this;
        }

        /// <summary>
        /// Negative durations are clamped to 0. With 0, normalizedTime divides by zero: a positive
        /// currentTime gives +Infinity, which Clamp01 turns into 1, so a Normal tween ends on its
        /// first running frame.
        /// </summary>
        public Tween Duration(float seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            _seconds = seconds;
            return this;
        }

        public Tween Ease(EaseFunction func)
        {
            _easeFunc = func;
            return this;
        }

        public Tween Delay(float seconds)
        {
            _delaySeconds = seconds;
            return this;
        }

        /// <summary>
        /// The sign also decides which end completes a Normal tween (see Update).
        /// </summary>
        public Tween TimeScale(float timescale)
        {
            _timeScale = timescale;
            return this;
        }

        /// <summary>
        /// Removes only this component, through Object.Destroy, not the GameObject.
        /// </summary>
        public void Destroy()
        {
            Destroy(this);
        }

        public Tween OnStart(Action onStart)
        {
            _onStart = onStart;
            return this;
        }

        public Tween OnUpdate(Action<float> onUpdate)
        {
            _onUpdate = onUpdate;
            return this;
        }

        /// <summary>
        /// Every registered action captures its start values here. When there is no delay, t = 0 is
        /// applied at once so the first frame already shows the start pose. _currentTime is reset
        /// through the field, which bypasses the setter and its action updates. Actions added after
        /// this call are not prepared.
        /// </summary>
        public Tween Prepare()
        {
            foreach (var action in _actionMap.Values)
            {
                action.Go();
                if (_delaySeconds == 0)
                {
                    action.Update(0);
                }
            }
            _currentTime = 0;
            return this;
        }

        /// <summary>
        /// Actions must be registered before this call, because Prepare only reaches the ones
        /// already in the map.
        /// </summary>
        public Tween Go(Action onComplete)
        {
            Prepare();
            _isRunning = true;
            _onComplete = onComplete;
            return this;
        }

        public Tween Go()
        {
            return Go(null);
        }

        /// <summary>
        /// Replaces any earlier time scale with -1. Setting normalizedTime to 1 goes through the
        /// setter, so the eased end pose is applied immediately. Playback then runs down to 0,
        /// where a Normal tween completes.
        /// </summary>
        public Tween GoInverse()
        {
            Prepare();
            TimeScale(-1);
            normalizedTime = 1;
            Resume();
            return this;
        }

        /// <summary>
        /// Go() passes null and so clears this callback. Set it after Go() or pass it to
        /// Go(Action).
        /// </summary>
        public Tween OnCompleted(Action onComplete)
        {
            _onComplete = onComplete;
            return this;
        }

        /// <summary>
        /// Unscaled time keeps the tween moving while Time.timeScale is 0.
        /// </summary>
        float deltaTime
        {
            get
            {
                return _ignoreSystemTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            }
        }

        /// <summary>
        /// Keeps currentTime and any remaining delay, so Resume continues from the same point.
        /// </summary>
        public Tween Pause()
        {
            _isRunning = false;
            return this;
        }

        public Tween Resume()
        {
            _isRunning = true;
            return this;
        }

        public bool isRunning
        {
            get
            {
                return _isRunning;
            }
            set
            {
                _isRunning = value;
            }
        }

        /// <summary>
        /// Every assignment, including the += in Update, re-eases the time and updates all actions.
        /// The stored value is not clamped; the mode is applied later in EaseValue.
        /// </summary>
        public float currentTime
        {
            get
            {
                return _currentTime;
            }
            set
            {
                _currentTime = value;
                // update
                var t = EaseValue(normalizedTime);
                for (var i = 0; i < _types.Count; i++)
                {
                    var action = _actionMap[_types[i]];
                    action.Update(t);
                }
            }
        }

        /// <summary>
        /// Can exceed 1 or go below 0. For example, with a 2 s duration and currentTime 3 this
        /// gives 1.5. Loop maps that to 0.5, PingPong to 0.5 and Clamp to 1.
        /// </summary>
        public float normalizedTime
        {
            get
            {
                return currentTime / _seconds;
            }
            set
            {
                currentTime = _seconds * value;
            }
        }

        public Tween SetNormalizedTime(float time)
        {
            normalizedTime = time;
            return this;
        }

        public Tween SetCurrentTime(float time)
        {
            currentTime = time;
            return this;
        }

        /// <summary>
        /// The final fallback also clamps, so Normal and any other value behave like Clamp here.
        /// Only Normal ever completes in Update; Loop, PingPong and Clamp keep running until paused
        /// or destroyed.
        /// </summary>
        float ApplyTweenModeToTime(float time, TweenMode mode)
        {
            if (mode == TweenMode.Loop)
            {
                return Mathf.Repeat(time, 1);
            }
            if (mode == TweenMode.PingPong)
            {
                return Mathf.PingPong(time, 1);
            }
            if (mode == TweenMode.Clamp)
            {
                return Mathf.Clamp01(time);
            }
            return Mathf.Clamp01(time);
        }

        /// <summary>
        /// The mode is applied before the ease, so the ease function gets a value in [0, 1]. Its
        /// result may still leave that range (for example the elastic eases), and the actions use
        /// it unclamped.
        /// </summary>
        float EaseValue(float nTime)
        {
            nTime = ApplyTweenModeToTime(nTime, _mode);
            if (_easeFunc == null)
            {
                return nTime;
            }
            return _easeFunc(nTime);
        }

        /// <summary>
        /// Order per frame: delay, then onStart, then the clock advance (which updates the
        /// actions), then onUpdate, events and completion.
        /// </summary>
        void Update()
        {
            if (!_isRunning)
            {
                return;
            }

            if (_delaySeconds >= 0)
            {
                // onStart fires on the frame the delay runs out. After that the delay is negative
                // and this block is skipped.
                _delaySeconds -= deltaTime;
                if (_delaySeconds > 0)
                {
                    return;
                }
                if (_onStart != null)
                {
                    _onStart();
                }
            }
            // Captured before the advance so the event window covers exactly this frame's
            // movement.
            var prevTime = currentTime;
            currentTime += deltaTime * _timeScale;
            if (_onUpdate != null)
            {
                // Receives the raw normalized time, neither mode-adjusted nor eased. On the last
                // frame it can slightly exceed 1, e.g. 1.01.
                _onUpdate(normalizedTime);
            }
            TryToFireEvent(prevTime, currentTime);
            var onCompleted = false;
            if (_mode == TweenMode.Normal)
            {
                if (_timeScale > 0)
                {
                    // Overshoot is harmless for the pose: the setter already clamped the
                    // normalized time to 1 for this frame, so the actions sit exactly at their end
                    // values.
                    onCompleted = currentTime >= _seconds;
                }
                else
                {
                    onCompleted = currentTime <= 0;
                }
            }
            if (onCompleted)
            {
                // Object.Destroy takes effect after the current frame's update, so the callback
                // below still runs with this component intact.
                Destroy(this);
                if (_onComplete != null)
                {
                    _onComplete();
                }
            }
        }

        /// <summary>
        /// Releases the events, the actions and the completion callback when the component is
        /// removed.
        /// </summary>
        void OnDestroy()
        {
            _eventList.Clear();
            _actionMap.Clear();
            _onComplete = null;
        }

        /// <summary>
        /// Each call adds another component, so several tweens can animate the same object at once.
        /// </summary>
        public static Tween Make(GameObject o)
        {
            return o.AddComponent<Tween>();
        }

        public static Tween Make(GameObject o, bool clearAll)
        {
            if(clearAll)
            {
                RemoveAllAnimations(o);
            }
            return Make(o);
        }

        public static Tween[] GetAnimtions(GameObject o)
        {
            return o.GetComponents<Tween>();
        }

        public static Tween GetAnimation(GameObject o)
        {
            return o.GetComponent<Tween>();
        }

        /// <summary>
        /// No completion callbacks run, because OnDestroy clears them.
        /// </summary>
        public static void RemoveAllAnimations(GameObject o)
        {
            var animations = GetAnimtions(o);
            foreach (var item in animations)
            {
                Destroy(item);
            }
        }

        /// <summary>
        /// Maps normalized progress in [0, 1] to eased progress. The eases here return 0 at 0, and
        /// most return 1 at 1.
        /// </summary>
        public delegate float EaseFunction(float t);

        public class EaseFunc
        {

            static public float EaseLinear(float t)
            {
                return t;
            }

            /// <summary>
            /// Rises to 1 at the midpoint and falls back to 0. For example, 0.75 doubles to 1.5 and
            /// gives 0.5.
            /// </summary>
            static public float EaseInOutLinear(float t)
            {
                t *= 2;
                if (t < 1) return t;
                else return 2.0F - t;
            }

            static public float EaseInQuad(float t)
            {
                return t * t;
            }

            static public float EaseOutQuad(float t)
            {
                // Equals 2t - t². For example, 0.5 gives 0.75.
                return -t * (t - 2);
            }

            /// <summary>
            /// Each half uses a quadratic. For example, 0.75 → 1.5 → 0.5 after the decrement →
            /// -0.5·(0.5·(-1.5) - 1) = 0.875.
            /// </summary>
            static public float EaseInOutQuad(float t)
            {
                t *= 2;
                if (t < 1) return 0.5F * t * t;
                --t;
                return -0.5F * ((t) * (t - 2) - 1);
            }

            static public float EaseInCubic(float t)
            {
                return t * t * t;
            }

            /// <summary>
            /// For example, 0.5 → -0.5 → -0.125 + 1 = 0.875.
            /// </summary>
            static public float EaseOutCubic(float t)
            {
                --t;
                return t * t * t + 1;
            }

            /// <summary>
            /// For example, 0.75 → 1.5 → -0.5 → 0.5·(-0.125 + 2) = 0.9375.
            /// </summary>
            static public float EaseInOutCubic(float t)
            {
                t *= 2;
                if (t < 1) return 0.5F * t * t * t;
                t -= 2;
                return 0.5F * (t * t * t + 2);
            }

            //Elastic
            static public float EaseInElastic(float t)
            {
                // The endpoints are returned exactly. In between, a growing 2^(10(t-1)) envelope
                // times a sine with period 0.3 swings below zero before the end. For example, at t
                // = 0.5 the envelope is 1/32.
                if (t == 0 || t == 1) return t;
                float period = 0.3f;
                float amplitude = 2;
                float s = t - 1;
                t = s;
                return -(Mathf.Pow(amplitude, 10 * s) * Mathf.Sin((t - period / 4) * 2 * Mathf.PI / period));
            }

            /// <summary>
            /// With these fixed values, a becomes 1 and s becomes 0.075. The result is
            /// 2^(-10t)·sin((t - 0.075)·2π/0.3) + 1. For example, t = 0.1 gives 0.5·0.5 + 1 = 1.25,
            /// an overshoot that dies away toward 1.
            /// </summary>
            static public float EaseOutElastic(float t)
            {
                float b = 0; //开始
                float c = 1; //结束
                float d = 1; //计算
                float a = 0; //振幅
                float p = 0; //振动周期
                float s = 0; //位移
                if (t == 0)
                {
                    return b;
                }

                if ((t = t / d) == 1)
                {
                    return b + c;
                }

                if (p == 0)
                {
                    p = d * 0.3f;
                }

                if (a < Math.Abs(c))
                {
                    a = c;
                    s = p / 4;
                }
                else
                {
                    s = p / (2 * Mathf.PI) * Mathf.Asin(c / a);
                }

                return a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t * d - s) * (2 * Mathf.PI) / p) + c + b;

            }

            /// <summary>
            /// Five sine cycles with a linearly shrinking envelope, ending at 0 rather than 1. For
            /// example, t = 0.05 gives sin(π/2)·0.95 = 0.95. A MoveTo using this ease ends where it
            /// started.
            /// </summary>
            static public float EaseShake(float t)
            {
                if (t == 0)
                {
                    return 0;
                }
                return Mathf.Sin(t * Mathf.PI * 2 * 5) * (1 - t);
            }
        }
    }


    /// <summary>
    /// Base for everything a Tween can drive. OnInit binds the owning tween once, when the action
    /// is registered. Go captures start state each time the tween is prepared. Update receives the
    /// eased progress, which may fall outside [0, 1].
    /// </summary>
    public abstract class IAction
    {
        public Tween tween
        {
            get;
            private set;
        }

        internal virtual void OnInit(Tween tween)
        {
            this.tween = tween;
        }

        internal virtual void Go()
        {

        }

        internal virtual void Update(float t)
        {

        }
    }


    /// <summary>
    /// Interpolates localPosition between two points. Without From, the start is the position at Go
    /// time.
    /// </summary>
    public class MoveTo : IAction
    {
        private Vector3 _fromPos;
        private bool _fromCurrent = true;
        private Vector3 _toPos;
        private Vector3 _from, _to; // as given; Go maps them by the matrix each time

        public MoveTo From(Vector3 fromPos)
        {
            _fromPos = _from = fromPos;
            _fromCurrent = false;
            return this;
        }

        public MoveTo To(Vector3 targetPos)
        {
            _toPos = _to = targetPos;
            return this;
        }

        /// <summary>
        /// Mapping always starts from the stored _from/_to values, so preparing again does not
        /// compound the matrix. MultiplyPoint3x4 includes the matrix translation.
        /// </summary>
        internal override void Go()
        {
            if (_fromCurrent)
            {
                _fromPos = tween.transform.localPosition;
            }
            else
            {
                if (tween.enableMatrix)
                {
                    _fromPos = tween.matrix.MultiplyPoint3x4(_from);
                }
            }
            if (tween.enableMatrix)
            {
                _toPos = tween.matrix.MultiplyPoint3x4(_to);
            }
        }

        internal override void Update(float t)
        {
            var target = tween.transform;
            var pos = _fromPos + (_toPos - _fromPos) * t;
            target.localPosition = pos;
        }
    }

    /// <summary>
    /// Scales localScale between two vectors. Without From, the start is the scale at Go time.
    /// </summary>
    public class ScaleTo : IAction
    {
        private Vector3 _startScale;
        private Vector3 _targetScale;
        private bool _fromCurrent = true;
        private Vector3 _from, _to; // as given; Go maps them by the matrix each time

        public ScaleTo From(Vector3 fromScale)
        {
            _startScale = _from = fromScale;
            _fromCurrent = false;
            return this;
        }

        public ScaleTo To(Vector3 target)
        {
            _targetScale = _to = target;
            return this;
        }

        internal override void Go()
        {
            if (_fromCurrent)
            {
                _startScale = tween.transform.localScale;
            }
            else
            {
                if (tween.enableMatrix)
                {
                    // MultiplyVector ignores translation, so only the matrix's linear part affects
                    // scale values.
                    _startScale = tween.matrix.MultiplyVector(_from);
                }
            }
            if (tween.enableMatrix)
            {
                _targetScale = tween.matrix.MultiplyVector(_to);
            }
        }

        internal override void Update(float t)
        {
            var scale = _startScale + (_targetScale - _startScale) * t;
            tween.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Fades the alpha of a MaskableGraphic on the tween's object while keeping its RGB. From and
    /// To return void, so they cannot be chained.
    /// </summary>
    public class Fade : IAction
    {
        private float _from;
        private float _to;

        public void From(float from)
        {
            this._from = from;
        }

        public void To(float to)
        {
            this._to = to;
        }

        void SetAlphaTo(float alpha)
        {
            // Looked up on every call. A missing graphic logs an error each frame instead of
            // throwing.
            var graphic = tween.transform.GetComponent<UnityEngine.UI.MaskableGraphic>();
            if (graphic != null)
            {
                graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
            }
            else
            {
                Debug.LogError("graphic is null:" + tween.gameObject.name);
            }
        }

        /// <summary>
        /// Prepare calls Go even when there is a delay, so the start alpha shows during the wait.
        /// </summary>
        internal override void Go()
        {
            SetAlphaTo(this._from);
        }

        internal override void Update(float t)
        {
            var alpha = _from + (_to - _from) * t;
            SetAlphaTo(alpha);
        }
    }

    /// <summary>
    /// Interpolates Euler angles component by component. A turn from (0,350,0) to (0,10,0)
    /// therefore sweeps 340° through 180 rather than 20°.
    /// </summary>
    public class RotateTo : IAction
    {
        private Vector3 _targetRotation;
        private Vector3 _startRotation;
        private bool _fromCurrentRotation = true;


        public RotateTo From(Vector3 rotation)
        {
            _startRotation = rotation;
            _fromCurrentRotation = false;
            return this;
        }

        /// <summary>
        /// Returns the owning tween rather than this action, which is why From(...).To(...) ends
        /// the chain on a Tween.
        /// </summary>
        public Tween To(Vector3 rotation)
        {
            _targetRotation = rotation;
            return tween;
        }

        internal override void Go()
        {
            if (_fromCurrentRotation)
            {
                // Start angles come from eulerAngles, which are in the 0–360 range. A negative
                // target therefore travels the long way round.
                _startRotation = tween.transform.localRotation.eulerAngles;
            }
            else
            {

            }
        }

        internal override void Update(float t)
        {
            var angel = Vector3.LerpUnclamped(_startRotation, _targetRotation, t);
            var quaternion = Quaternion.Euler(angel);
            tween.transform.localRotation = quaternion;
        }

    }

    /// <summary>
    /// Moves by a relative offset from the localPosition captured at Go. Each Go, including
    /// GoInverse's, re-captures the start.
    /// </summary>
    public class Move : IAction
    {
        private Vector3 _delta;
        private Vector3 _fromPos;
        private Vector3 _toPos;

        internal override void OnInit(Tween tween)
        {
            base.OnInit(tween);
        }

        public Tween To(Vector3 delta)
        {
            this._delta = delta;
            return tween;
        }

        internal override void Go()
        {
            var delta = _delta;
            if (tween.enableMatrix)
            {
                // MultiplyVector maps the offset's direction and size without the matrix
                // translation.
                delta = tween.matrix.MultiplyVector(_delta);
            }
            _fromPos = tween.transform.localPosition;
            _toPos = tween.transform.localPosition + delta;
        }

        internal override void Update(float t)
        {
            base.Update(t);
            tween.transform.localPosition = Vector3.LerpUnclamped(_fromPos, _toPos, t);
        }
    }

    /// <summary>
    /// Drives no object; it reports the interpolated value to a callback. Setup replaces the values
    /// of the single ValueTo per tween, so a second ValueTo or GroupAlphaTo on the same tween
    /// overrides the first.
    /// </summary>
    public class ValueTo : IAction
    {
        private float _from = 0;
        private float _to = 1;
        private Action<float> _onValueUpdate;
        public ValueTo() { }

        public void Setup(float from, float to, Action<float> onValueUpdate)
        {
            this._from = from;
            this._to = to;
            this._onValueUpdate = onValueUpdate;
        }

        internal override void Update(float t)
        {
            base.Update(t);
            var v = _from + t * (_to - _from);
            if (_onValueUpdate != null)
            {
                _onValueUpdate(v);
            }
        }
    }


    /// <summary>
    /// Lerps a Graphic's colour from the colour it has at Go to the target, white by default. The
    /// Graphic is looked up once and cached.
    /// </summary>
    public class GraphicColorTo : IAction
    {
        public GraphicColorTo() { }

        private UnityEngine.UI.Graphic _graphic;

        public UnityEngine.UI.Graphic graphic
        {
            get
            {
                if (_graphic == null)
                {
                    _graphic = tween.GetComponent<UnityEngine.UI.Graphic>();
                }
                return _graphic;
            }
        }

        private Color _toColor = Color.white;

        private Color _fromColor;

        public void To(Color color)
        {
            _toColor = color;
        }

        internal override void Go()
        {
            _fromColor = graphic.color;
        }

        internal override void Update(float t)
        {
            graphic.color = Color.LerpUnclamped(_fromColor, _toColor, t);
        }
    }

    /// <summary>
    /// Drives a CanvasGroup's alpha. The start is _from, 1 by default; nothing is captured at Go.
    /// </summary>
    public class GroupFadeTo : IAction
    {
        private float _from = 1;
        private float _to;
        private CanvasGroup _group;

        public GroupFadeTo()
        {

        }

        /// <summary>
        /// Adds a CanvasGroup to the object when none exists.
        /// </summary>
        public CanvasGroup group
        {
            get
            {
                if (_group == null)
                {
                    _group = this.tween.GetComponent<CanvasGroup>();
                    if (_group == null)
                    {
                        _group = tween.gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return _group;
            }
        }

        /// <summary>
        /// Applies the start alpha immediately at configuration time, before Go or any delay.
        /// </summary>
        public GroupFadeTo From(float from)
        {
            group.alpha = from;
            _from = from;
            return this;
        }

        public GroupFadeTo To(float to)
        {
            _to = to;
            return this;
        }

        internal override void Go()
        {

        }

        internal override void Update(float t)
        {
            group.alpha = _from + (_to - _from) * t;
        }
    }


    /// <summary>
    /// Places the object at _anchor plus pathFunc(t) each frame, so the path returns local offsets.
    /// The function must be set before Prepare, which calls Update(0) when there is no delay.
    /// </summary>
    public class PathTo : IAction
    {
        Func<float, Vector3> _pathFunc;
        Vector3 _anchor = new Vector3(0, 0, 0);
        public PathTo() { }

        public PathTo SetPathFunc(Func<float, Vector3> pathFunc)
        {
            _pathFunc = pathFunc;
            return this;
        }

        public void SetAnchor(Vector3 anchor)
        {
            _anchor = anchor;
        }

        internal override void Go()
        {
            base.Go();
        }

        internal override void Update(float t)
        {
            var pos = _pathFunc(t);
            tween.transform.localPosition = _anchor + pos;
        }
    }


    /// <summary>
    /// Interpolates a RectTransform's anchoredPosition3D and ignores the tween matrix. Without
    /// From, the start is the value at Go time. A plain Transform makes the as-cast null.
    /// </summary>
    public class AnchorTo : IAction
    {
        private Vector3 _fromPos;
        private bool _fromCurrent = true;
        private Vector3 _toPos;

        public AnchorTo From(Vector3 fromPos)
        {
            _fromPos = fromPos;
            _fromCurrent = false;
            return this;
        }

        public AnchorTo To(Vector3 targetPos)
        {
            _toPos = targetPos;
            return this;
        }

        internal override void Go()
        {
            if (!_fromCurrent) return;
            _fromPos = (tween.transform as RectTransform).anchoredPosition3D;
        }

        internal override void Update(float t)
        {
            var target = tween.transform as RectTransform;
            var pos = _fromPos + (_toPos - _fromPos) * t;
            target.anchoredPosition3D = pos;
        }
    }

    /// <summary>
    /// Each helper gets or creates the action of its type on the tween, configures it and returns
    /// the tween for chaining.
    /// </summary>
    public static class TweenExt
    {
        public static Tween MoveTo(this Tween tween, Vector3 pos)
        {
            var action = tween.GetAction<MoveTo>();
            action.To(pos);
            return tween;
        }

        public static Tween MoveTo(this Tween tween, Vector3 from, Vector3 to)
        {
            var action = tween.GetAction<MoveTo>();
            action.From(from).To(to);
            return tween;
        }

        public static Tween ScaleTo(this Tween tween, Vector3 scale)
        {
            var action = tween.GetAction<ScaleTo>();
            action.To(scale);
            return tween;
        }

        public static Tween ScaleTo(this Tween tween, Vector3 from, Vector3 to)
        {
            var action = tween.GetAction<ScaleTo>();
            action.From(from).To(to);
            return tween;
        }

        public static Tween RotateTo(this Tween tween, Vector3 rotation)
        {
            var action = tween.GetAction<RotateTo>();
            action.To(rotation);
            return tween;
        }

        public static Tween RotateTo(this Tween tween, Vector3 from, Vector3 to)
        {
            var action = tween.GetAction<RotateTo>();
            action.From(from).To(to);
            return tween;
        }

        public static Tween ValueTo(this Tween tween, float from, float to, Action<float> onValueUpdate)
        {
            var action = tween.GetAction<ValueTo>();
            action.Setup(from, to, onValueUpdate);
            return tween;
        }

        public static Tween Move(this Tween tween, Vector3 delta)
        {
            var action = tween.GetAction<Move>();
            action.To(delta);
            return tween;
        }

        public static Tween GraphicColorTo(this Tween tween, Color color)
        {
            var action = tween.GetAction<GraphicColorTo>();
            action.To(color);
            return tween;
        }

        public static Tween GroupFadeTo(this Tween tween, float from, float to)
        {
            var action = tween.GetAction<GroupFadeTo>();
            action.From(from).To(to);
            return tween;
        }

        /// <summary>
        /// Sets the start alpha immediately and routes the fade through ValueTo, so it shares that
        /// tween's single ValueTo instance.
        /// </summary>
        public static Tween GroupAlphaTo(this Tween tween, float from, float to)
        {
            var group = tween.gameObject.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = tween.gameObject.AddComponent<CanvasGroup>();
            }
            group.alpha = from;
            tween.ValueTo(from, to, alpha => { group.alpha = alpha; });
            return tween;
        }

        public static Tween AlphaTo(this Tween tween, float from, float to)
        {
            var action = tween.GetAction<Fade>();
            action.From(from);
            action.To(to);
            return tween;
        }

        public static Tween PathTo(this Tween tween, Func<float, Vector3> pathFunc)
        {
            var action = tween.GetAction<PathTo>();
            action.SetPathFunc(pathFunc);
            return tween;
        }

        /// <summary>
        /// Only sets the target; the start is the current anchored position at Go.
        /// </summary>
        public static Tween AnchorTo(this Tween tween, Vector3 to)
        {
            var action = tween.GetAction<AnchorTo>();
            action.To(to);
            return tween;
        }
    }
}
