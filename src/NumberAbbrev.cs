/*
 * Immutable value that pairs a scaled number with its unit text; the constructor is the only place
 * the fields are set, and ToString prints both.
 */
using System;

/// <summary>
/// Represents a number reduced and is unit abbreviation.
/// </summary>
public struct NumberAbbrev {
	private float m_fValue;
	private String m_sRepresentation;
	
	public NumberAbbrev(float m_fValue, string m_sRepresentation) {
		this.m_fValue = m_fValue;
		this.m_sRepresentation = m_sRepresentation;
	}

	public float Value {
		get {
			return m_fValue;
		}
	}

	public String Representation {
		get {
			return m_sRepresentation;
		}
	}
	public override string ToString() {
		return string.Format("[NumberAbbrev: Value={0}, Representation={1}]", Value, Representation);
	}
}
