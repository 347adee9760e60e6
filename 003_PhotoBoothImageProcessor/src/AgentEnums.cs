/*
 * Defines the agent status, agent kind and upload strategy values; AgentStatus is serialized to
 * JSON as its member name instead of its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PhotoBooth.Base.API;
using PhotoBooth.Base.Utils;
using PhotoBooth.Base.Models;
using PhotoBooth.Base.Exceptions;
using PhotoBooth.Base.Models.Template;
using System.Collections.Concurrent;

namespace PhotoBooth.ImageProcessor
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum AgentStatus
	{
		NotRunning,
		Starting,
		Running,
		Stopping,
		Stopped,
		ConfigError,
		Error
	}

	public enum AgentType
	{
		Upload,
		Print,
		Move
	}

	public enum UploadStrategy
	{
		RealTime,
		Bulk,
		DownTime
	}
}
