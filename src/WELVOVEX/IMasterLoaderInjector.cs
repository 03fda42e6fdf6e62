using System.Collections.Generic;

namespace WELVOVEX
{
	public interface IMasterLoaderInjector
	{
		/// <summary>
		/// One loader per master table.
		/// </summary>
		IReadOnlyList<MasterAssetLoader> InjectedLoaders { get; }
	}
}
