/*
 * Reads thermal compensation models from protocol template XML through CXMLParser and applies each
 * one as a linear map from wanted temperature to heater set point. A scheme steps into its own
 * element, then has each numbered Compensation child step in and out in turn. Every StepIntoChild
 * is therefore paired with a StepOut before the next sibling is read.
 */
using System;
using System.Collections;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel.Protocol.Templates
{
	/// <summary>
	/// One compensation model: the heater set point for a wanted chip temperature T is
	/// T * dSlope + dOffset, and dHoldTimeOffset seconds are added to the hold.
	/// </summary>
	public class ThermalCompensation
	{
		public enum XMLAtrrib
		{
			CompensationID,
			dSlope,
			dOffset,
			nHoldTimeOffset
		}

		public string strCompensationID;
		/// <summary>
		/// A slope of 1 and an offset of 0 make an unparsed compensation the identity map.
		/// </summary>
		public double dSlope = 1;
		public double dOffset = 0;
		public int nHoldTimeOffset = 0;

		public double CompensateTemperature(double dTemperature)
		{
			// Example: slope 1.02 and offset -0.5 turn a wanted 95 into 95 * 1.02 - 0.5 = 96.4.
			return dTemperature * dSlope + dOffset;
		}

		public bool ParseCompensation(CXMLParser XmlParser, string name)
		{
			if (!XmlParser.StepIntoChild(name))
			{
				return false;
			}
			// Only the CompensationID read decides the result; the outcomes of the other three
			// attribute reads are ignored.
			bool bResult = XmlParser.GetAttributeValue(XMLAtrrib.CompensationID.ToString(), ref strCompensationID);
			XmlParser.GetAttributeValue(XMLAtrrib.dSlope.ToString(), ref dSlope);
			XmlParser.GetAttributeValue(XMLAtrrib.dOffset.ToString(), ref dOffset);
			XmlParser.GetAttributeValue(XMLAtrrib.nHoldTimeOffset.ToString(), ref nHoldTimeOffset);
			XmlParser.StepOut();
			return bResult;
		}
	}

	/// <summary>
	/// A named group of compensations: element CompensationSchemeN holding Compensation1..NumberOfCompensations.
	/// </summary>
	public class ThermalCompensationScheme
	{
		public enum XMLAtrrib
		{
			Name,
			NumberOfCompensations,
			Compensation
		}

		public string strName;
		public ArrayList arThermalCompensations = new ArrayList();

		public bool ParseCompensationModel(CXMLParser XmlParser, string name)
		{
			if (!XmlParser.StepIntoChild(name))
			{
				return false;
			}
			XmlParser.GetAttributeValue(XMLAtrrib.Name.ToString(), ref strName);
			int nCount = 0;
			bool bResult = XmlParser.GetAttributeValue(XMLAtrrib.NumberOfCompensations.ToString(), ref nCount);
			// Children are numbered from 1, so a count of 3 reads Compensation1 to Compensation3;
			// a child that fails to parse is skipped, so the list can be shorter than the count.
			for (int i = 1; i <= nCount; i++)
			{
				ThermalCompensation compensation = new ThermalCompensation();
				if (compensation.ParseCompensation(XmlParser, XMLAtrrib.Compensation.ToString() + i))
				{
					arThermalCompensations.Add(compensation);
				}
			}
			XmlParser.StepOut();
			// The result says only whether NumberOfCompensations was read, not whether every child
			// parsed.
			return bResult;
		}
	}
}
