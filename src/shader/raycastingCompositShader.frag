#version 120
// Front-to-back compositing of the transfer colours along each pixel's ray. The front and back
// FBOs hold the ray's entry and exit in texture coordinates; alpha 0 where the cube is missed.
uniform sampler3D volume;
uniform sampler1D transfer;
uniform sampler2D front;
uniform sampler2D back;
uniform float dz;
uniform int maxrange;

void main()
{
    vec4 entry = texture2D(front, gl_TexCoord[0].xy);
    vec3 exit = texture2D(back, gl_TexCoord[0].xy).rgb;
    if (entry.a == 0.0)
        discard;
    float len = length(exit - entry.rgb);
    vec3 dir = len > 0.0 ? (exit - entry.rgb) / len : vec3(0.0);
    vec4 sum = vec4(0.0);
    for (int i = 0; i < maxrange && i * dz <= len && sum.a < 0.99; i++)
    {
        vec4 c = texture1D(transfer, texture3D(volume, entry.rgb + dir * (i * dz)).a);
        sum.rgb += (1.0 - sum.a) * c.a * c.rgb;
        sum.a += (1.0 - sum.a) * c.a;
    }
    gl_FragColor = sum.a > 0.0 ? vec4(sum.rgb / sum.a, sum.a) : vec4(0.0);
}
