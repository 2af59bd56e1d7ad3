// A panel whose labels Lokaki sets again when the language changes.

public interface ILokakiPanel
{
	void InitLabels();
}
