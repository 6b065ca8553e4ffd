/// <summary>
/// Base for tutorial scripts: subclasses override CreateSequence, and GetSequence builds the
/// sequence once and caches it, so step state persists between calls.
/// </summary>
public class TutorialSequencer {

    TutorialStep_Sequence m_Sequence;

	protected virtual TutorialStep_Sequence CreateSequence() {
		return new TutorialStep_Sequence {
            m_SubSteps = new TutorialStep[] {
                
            }
        };
	}
	
	public TutorialStep_Sequence GetSequence() {
        if (m_Sequence == null) {
            m_Sequence = CreateSequence();
        }

        return m_Sequence;
	}
}
