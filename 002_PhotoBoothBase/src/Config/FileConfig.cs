/*
 * Adds no members to BaseConfig; its own type sets its cache key apart.
 */
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Utils;

namespace PhotoBooth.Base.Config
{
	public class FileConfig : BaseConfig
	{
	}
}
