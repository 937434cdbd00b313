/*
 * Wraps a pooled particle system so callers can change its material, main texture and start color,
 * and, when flagged, removes it once it stops. OnAWake caches the system, renderer, property block
 * and texture ID that the setters and Update use, so those must run after it.
 */
using UnityEngine;
using Assets.Scripts.Framework.Utils;
using UnityEngine.UI;
using engine.pools;

namespace Assets.Scripts.Framework.UI
{
    public class ParticleActor : PoolGameObject
    {
        [HideInInspector]
        public ParticleSystem _particleSystem;
        [HideInInspector]
        public ParticleSystemRenderer _renderer;

        /// <summary>
        /// Reused on every call so SetTexture allocates nothing; it holds only this renderer's
        /// overrides.
        /// </summary>
        private MaterialPropertyBlock _materialPropertyBlock;
        private int _shaderMainTexID;
        /// <summary>
        /// 是否销毁的时候自动销毁
        /// </summary>
        public bool _isStopAutoDestory = false;

        public bool _isPoolCreate = false;

        public bool _isTimeScale0Play = false;

        protected override void OnAWake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
            _renderer = _particleSystem.GetComponent<ParticleSystemRenderer>();

            _materialPropertyBlock = new MaterialPropertyBlock();
            _shaderMainTexID = Shader.PropertyToID("_MainTex");
        }
        
        /// <summary>
        /// 设置特效材质
        /// </summary>
        /// <param name="mat"></param>
        public void SetMaterial(Material mat)
        {
            // Assigns the shared asset, so no per-renderer material copy is made.
            _renderer.sharedMaterial = mat;
        }

        /// <summary>
        /// 设置特效贴图
        /// </summary>
        /// <param name="tex"></param>
        public void SetTexture(Texture tex)
        {
            // Reads the current overrides first, so other values already in this renderer's block
            // survive the texture change.
            _renderer.GetPropertyBlock(_materialPropertyBlock);
            _materialPropertyBlock.SetTexture(_shaderMainTexID, tex);
            _renderer.SetPropertyBlock(_materialPropertyBlock);
        }

        /// <summary>
        /// 设置起始颜色值
        /// </summary>
        /// <param name="color"></param>
        public void SetParticleColor(Color color)
        {
            // MainModule and MinMaxGradient are structs, so the edited gradient must be written
            // back to startColor to take effect.
            ParticleSystem.MainModule mainModule = _particleSystem.main;
            ParticleSystem.MinMaxGradient colorModule = mainModule.startColor;
            colorModule.color = color;
            mainModule.startColor = colorModule;
        }

        private float lastTime;
        void Update()
        {
            if (_isStopAutoDestory)
            {
                if (_particleSystem.isStopped)
                {
                    // Picks the release path that matches how the object was created.
                    if (_isPoolCreate)
                    {
                        Pools.Free(this);
                    }
                    else
                    {
                        Destroy(_gameObject);
                    }
                }
                //粒子在时间缩放小于0也能继续播放的特殊情况
                else if(_isTimeScale0Play && Time.timeScale <= 0)
                {
                    // Steps by real frame time without restarting, so the effect keeps moving
                    // while scaled time is paused; this runs only while auto-removal is on.
                    _particleSystem.Simulate(Time.unscaledDeltaTime,true,false);
                }
            }
        }
    }
}
