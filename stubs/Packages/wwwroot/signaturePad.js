// Stands in for the script of Blazorise.SignaturePad: draws on the canvas with pointer events and, after each
// stroke, hands the picture (background included) to .NET as a data URL.
export function init(canvas, dotNet, penColor, backgroundColor, imageType, dataUrl) {
    const ctx = canvas.getContext("2d");
    ctx.fillStyle = backgroundColor;
    ctx.fillRect(0, 0, canvas.width, canvas.height);
    if (dataUrl) {
        const image = new Image();
        image.onload = () => ctx.drawImage(image, 0, 0);
        image.src = dataUrl;
    }
    ctx.strokeStyle = penColor;
    ctx.lineWidth = 2;
    ctx.lineCap = ctx.lineJoin = "round";

    let drawing = false;
    const point = e => {
        const box = canvas.getBoundingClientRect();
        return [(e.clientX - box.left) * canvas.width / box.width, (e.clientY - box.top) * canvas.height / box.height];
    };
    canvas.addEventListener("pointerdown", e => {
        drawing = true;
        canvas.setPointerCapture(e.pointerId);
        ctx.beginPath();
        ctx.moveTo(...point(e));
    });
    canvas.addEventListener("pointermove", e => {
        if (!drawing) return;
        ctx.lineTo(...point(e));
        ctx.stroke();
    });
    const end = () => {
        if (!drawing) return;
        drawing = false;
        dotNet.invokeMethodAsync("OnStroke", canvas.toDataURL(imageType));
    };
    canvas.addEventListener("pointerup", end);
    canvas.addEventListener("pointercancel", end);
}
