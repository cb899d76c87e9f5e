/*
 * Base for models that raise events: both DispatchEvent overloads call the handler with the model
 * as sender, and do nothing when no one has subscribed.
 */
using System;
using Unlight;
using UnityEngine;
namespace Unlight.Models
{
	public class BaseModel
	{
		public BaseModel()
		{
			
		}
		/// <summary>
        /// イベントを発行する
        /// </summary>
        /// <param name="handler"></param>
        protected virtual void DispatchEvent(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected virtual void DispatchEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }
	}
}
