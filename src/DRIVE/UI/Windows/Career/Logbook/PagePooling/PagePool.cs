/*
 * Keeps one live page per page key on top of a Unity ObjectPool. GetPage returns the page already
 * registered for a key, or takes one from the pool and registers it. ReturnPage here only releases
 * to the pool, so subclasses remove the key themselves. The pool is built in Start, so pages can
 * be requested only after that.
 */
using System.Collections.Generic;
using DRIVE.UI.Windows.Career.Logbook.Pages.Data;
using DRIVE.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Pool;

namespace DRIVE.UI.Windows.Career.Logbook.PagePooling
{
    public abstract class PagePool<T> : MonoBehaviour where T : MonoBehaviour
    {
        [SerializeField] protected Transform container;
        [SerializeField] protected List<T> pagePrefabs = new();
        [SerializeField] protected int pagePoolSize = 6;
        
        /// <summary>
        /// Maps PageDetails.Key() to the page currently showing it. GetPage fills it and the
        /// subclass ReturnPage overrides empty it.
        /// </summary>
        protected readonly Dictionary<string, T> pages = new();
        
        private IObjectPool<T> pagePool;
        private const int MaxSize = 100;
        
        protected virtual void Start()
        {
	        // Collection checks are off. pagePoolSize is the initial capacity, and at most MaxSize
	        // idle pages are kept; pages released beyond that are destroyed through
	        // OnDestroyPoolObject.
	        pagePool = new ObjectPool<T>(CreatePage, OnTakeFromPool, OnReturnedToPool, OnDestroyPoolObject, false, pagePoolSize, MaxSize);
        }
        
        protected virtual T CreatePage()
        {
	        // New pages are instanced under container from the prefab PickRandom returns, and they
	        // stay hidden until taken.
	        var page = Instantiate(pagePrefabs.PickRandom(), container);
	        page.gameObject.SetActive(false);
	        
	        return page;
        }
        
        protected virtual void OnTakeFromPool(T page)
        {
	        page.gameObject.SetActive(true);
        }
        
        protected virtual void OnReturnedToPool(T page)
        {
	        page.gameObject.SetActive(false);
        }
        
        protected virtual void OnDestroyPoolObject(T page)
        {
	        Destroy(page.gameObject);
        }
        
        public virtual void ReturnPage(T page)
        {
	        pagePool.Release(page);
        }

        public virtual T GetPage(PageDetails pageDetails, int maxPageCount)
        {
	        // A registered key returns its page without touching the pool, which also keeps the
	        // Add below from meeting a duplicate key.
	        if (pages.TryGetValue(pageDetails.Key(), out T controller))
		        return controller;
	        
	        var page = pagePool.Get();
	        pages.Add(pageDetails.Key(), page);
	        
	        return page;
        }
    }
}
