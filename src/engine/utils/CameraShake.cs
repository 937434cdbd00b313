/*
 * Shakes a camera's local position around the point it held when the component was enabled, for as
 * long as shakeDuration stays positive. Setting shakeDuration starts or extends a shake.
 */
using System;
using UnityEngine;

namespace engine.utils
{
    public class CameraShake : MonoBehaviour
    {
        public static CameraShake inst;
        public Transform camTransform;
        public float shakeDuration;
        public float shakeAmount = 0.2f;
        public float decreaseFactor = 1.0f;

        private Vector3 originalPos;
        void Awake()
        {
            inst = this;
        }
        void OnEnable()
        {
            originalPos = camTransform.localPosition;
        }

        void Update()
        {
            if (shakeDuration > 0)
            {
                camTransform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere * shakeAmount;

                // Counts down in seconds scaled by decreaseFactor. For example, 0.5 with a factor
                // of 1 lasts about half a second.
                shakeDuration -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }
        }
    }
}
