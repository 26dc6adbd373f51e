/*
 * Request body naming an email address and a list of identifiers for a GPX export.
 */
using System;
using System.Collections.Generic;

namespace GarveRex.Portable.Model
{
	public class GpxExportRequest
	{
		public String Email { get; set; }
		public List<String> Identifiers { get; set; }
	}
}
