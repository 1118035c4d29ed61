/*
 * Keeps a .NET list of Config wrappers that mirrors the Python config collection. ReloadConfigs
 * rebuilds the list from the Python _configs sequence, and the collection_changed handler adds or
 * removes single wrappers as Python reports changes. FindConfig, Current and CreateConfig all
 * search this list by Id, so they only see configs the list already holds. This object owns the
 * wrappers and disposes them when they are removed, when the list is reloaded, or when Configs
 * itself is disposed.
 */
using JaldeVia.Core.Python;
using Python.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace RICBox.Core
{
    public class Configs : PythonObjectContainer, IConfigs
    {
        /// <summary>
        /// Owned wrappers; this class disposes every entry it drops.
        /// </summary>
        private readonly List<IConfig> _configs;

        public Configs(PyObject pythonObject) : base(pythonObject)
        {
            _configs = new List<IConfig>();
            ReloadConfigs();
            _collectionChangedEvent = new PythonEvent<Configs>(this, x => x.OnCollectionChanged(default, default), "collection_changed");
        }

        private bool DoesConfigExist(string id)
        {
            return Invoke(() =>
            {
                using var input = new PyString(id);
                using var pyConfigFound = PythonObject.InvokeMethod("find", input);
                return !pyConfigFound.IsNone();
            });
        }

        public void ReloadConfigs()
        {
            // Existing wrappers are disposed before the list is cleared, so a reload does not keep
            // their Python references alive.
            foreach (var config in _configs)
            {
                config.Dispose();
            }
            _configs.Clear();

            Invoke(() =>
            {
                using (var pyConfigs = PythonObject.GetAttr("_configs"))
                {
                    var totalConfigs = pyConfigs.Length();

                    for (int i = 0; i < totalConfigs; i++)
                    {
                        _configs.Add(new Config(pyConfigs[i]));
                    }
                }
            });
        }

        public IConfig CreateConfig()
        {
            return Invoke(() =>
            {
                string id;
                using (var pyConfig = PythonObject.InvokeMethod("create_config"))
                {
                    // The result comes from the local list, not from a fresh wrapper. First throws
                    // InvalidOperationException if no wrapper with the new id is in the list yet.
                    id = pyConfig.GetAttrAsTAndDispose<string>("id");
                    return _configs.First(x => x.Id == id);
                }
            });
        }

        /// <summary>
        /// Returns true whenever a local wrapper with the id exists, and false without touching
        /// Python when none matches. If Python still finds the config, deletion is handed to
        /// Python's delete and the local wrapper is left in place. Otherwise the stale wrapper is
        /// removed and disposed here.
        /// </summary>
        public bool DeleteConfig(string id)
        {
            var config = _configs.FirstOrDefault(x => x.Id == id);

            if (config != null)
            {
                var configFound = DoesConfigExist(id);

                if (configFound)
                {
                    Invoke(() =>
                    {
                        using var input = new PyString(id);
                        PythonObject.InvokeMethodAndDispose("delete", input);
                    });
                }
                else
                {
                    var indexBeingRemoved = _configs.IndexOf(config);
                    _configs.RemoveAt(indexBeingRemoved);
                    config.Dispose();
                }

                return true;
            }



            return false;
        }

        public IConfig? FindConfig(string id)
        {
            return _configs.FirstOrDefault(x => x.Id == id);
        }

        #region IEnumerable

        public IEnumerator<IConfig> GetEnumerator()
        {
            return _configs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IConfig this[int index] => _configs[index];

        public int Count => _configs.Count;
        #endregion

        private PythonEvent<Configs> _collectionChangedEvent;


        protected override void OnDispose()
        {
            base.OnDispose();
            _collectionChangedEvent?.Dispose();

            foreach (var item in _configs)
            {
                item.Dispose();
            }

            _configs.Clear();
        }

        /// <summary>
        /// Decodes Python's change arguments. Item 0 is the action as an int. For Add, item 2 is
        /// the new config. For Remove, item 1's id selects the local wrapper to remove and dispose.
        /// Any other action changes nothing.
        /// </summary>
        private void OnCollectionChanged(PyObject self, PyObject pyArgs)
        {
            var collectionAction = CollectionChangedAction.Add;

            IConfig oldItem = null;
            IConfig newItem = null;

            Invoke(() =>
            {
                collectionAction = (CollectionChangedAction)pyArgs[0].As<int>();
                if (collectionAction == CollectionChangedAction.Add)
                {
                    newItem = new Config(pyArgs[2]);
                    _configs.Add(newItem);
                }
                else if (collectionAction == CollectionChangedAction.Remove)
                {
                    var oldItemId = pyArgs[1].GetAttrAsTAndDispose<string>("id");
                    oldItem = _configs.FirstOrDefault(x => x.Id == oldItemId);
                    if (oldItem != null)
                    {
                        _configs.Remove(oldItem);
                        oldItem.Dispose();
                    }
                }
            });
        }

        /// <summary>
        /// Reads Python's current config each time and maps it to the local wrapper by id. The
        /// result is null when Python has no current config or no wrapper matches.
        /// </summary>
        public IConfig Current => Invoke<IConfig>(() =>
        {
            using var pyCurrentConfig = PythonObject.GetAttr("current");
            if (pyCurrentConfig.IsNone() == false)
            {
                var currentConfigId = pyCurrentConfig.GetAttrAsTAndDispose<string>("id");
                return _configs.FirstOrDefault(x => x.Id == currentConfigId);
            }

            return null;
        });
    }
}
