/// <summary>
/// Empty base Instruction with two subclasses, each holding a Gestures value fixed in its
/// constructor: one to block gestures, one to unblock them.
/// </summary>
public class Instruction {
    
}
public class BlockGestures : Instruction {
    public BlockGestures(Gestures gestures) {
        this.gestures = gestures;
    }
    public Gestures gestures {get; private set;}
}
public class UnblockGestures : Instruction {
    public UnblockGestures(Gestures gestures) {
        this.gestures = gestures;
    }
    public Gestures gestures {get; private set;}
}
