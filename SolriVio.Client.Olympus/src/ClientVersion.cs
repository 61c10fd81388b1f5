/*
 * Stores a version string on a scene component and exposes the instance that registered itself in
 * Awake through a static accessor.
 */
using System;
using UnityEngine;

namespace SolriVio.Client.Olympus {
    public class ClientVersion : MonoBehaviour {

        public string Version = string.Empty;

        private static ClientVersion instance = null;
        public static ClientVersion Instance {
            get {
                return instance;
            }
        }

        void Awake() {
            // The assert expects exactly one ClientVersion per run; a later Awake overwrites the
            // instance.
            OlympusDebug.Assert(instance == null);
            instance = this;
        }
    }
}
