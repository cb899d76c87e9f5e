/*
 * Declares an empty configuration type with only a no-argument constructor.
 */
using UnityEngine;
using Unlight.Models;

namespace Unlight.Network {
	public class Config {
		public Config () {
		}
	}
}
